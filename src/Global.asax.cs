/*
 * Sets up routing at start. Area routes are added first, because routes match in registration
 * order and "Admin/X/Y" would otherwise fit the Default pattern. After that, .axd handler paths
 * are ignored, Web API calls go to api/{controller}/{action}/{id}, and everything else reaches
 * Home/Index by default, with controllers looked up in MiroRio.Controllers.
 */
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;

namespace MiroRio
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();
            RegisterRoutes(RouteTable.Routes);
        }

        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            routes.MapHttpRoute("DefaultApi", "api/{controller}/{action}/{id}", new { id = RouteParameter.Optional });
            routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Home", action = "Index", id = UrlParameter.Optional }, new[] { "MiroRio.Controllers" });
        }
    }
}
