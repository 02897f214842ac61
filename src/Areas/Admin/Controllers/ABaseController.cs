/*
 * Base for admin controllers. Each controller instance gets its own BaseService as MyBll.
 * GetSystemSetingInfo builds a SystemModel from six settings read through Configs, which returns a
 * saved value when one exists and the Web.config default otherwise.
 */
using Angel.Common;
using Angel.DAL;
using System.Web.Mvc;

namespace MiroRio.Areas.Admin.Controllers
{
    /// <summary>
    /// 后台页面基类
    /// </summary>
    public class ABaseController : Controller
    {
        /// <summary>
        /// 全局数据接口
        /// </summary>
        public BaseService MyBll = new BaseService();

        /// <summary>
        /// 读取系统设置
        /// </summary>
        public SystemModel GetSystemSetingInfo()
        {
            // Each of the six GetValue calls reloads Configs.xml, so one call reads the file six
            // times.
            return new SystemModel
            {
                AngelSystemName = Configs.GetValue("AngelSystemName"),
                LogMonitor = Configs.GetValue("LogMonitor"),
                AngelVersion = Configs.GetValue("AngelVersion"),
                MaxFileUpload = Configs.GetValue("MaxFileUpload"),
                UploadFileType = Configs.GetValue("UploadFileType"),
                CopyRight = Configs.GetValue("CopyRight")
            };
        }
    }
}
