using System;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Web;
using Newtonsoft.Json.Linq;

namespace MiroRio.Tests
{
    /// <summary>
    /// Test helpers: a fresh database (bin/App_Data) made from the site's schema script, and the
    /// HttpContext a request gives the controllers.
    /// </summary>
    public static class Site
    {
        public static readonly string Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "site") + Path.DirectorySeparatorChar;
        public static readonly string DataDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data");

        static Site()
        {
            // Mono puts its web configuration system in place the first time an HttpContext is
            // made; outside a hosted site that finds no Web.config, so the test's own
            // configuration (App.config) is put back. System.Web's own reads (cookies, forms
            // authentication) get the machine's settings for an application at "/".
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            FieldInfo system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            object own = system.GetValue(null);
            Request("");
            system.SetValue(null, own);
            AppDomain.CurrentDomain.SetData("DataDirectory", DataDirectory);
        }

        public static void NewDatabase()
        {
            File.Delete(Path.Combine(DataDirectory, "AngelExam.db"));
        }

        public static void Request(string path, string query = "")
        {
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/" + path, query), new HttpResponse(new StringWriter()));
        }

        public static JObject Json(HttpResponseMessage response)
        {
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }
    }
}
