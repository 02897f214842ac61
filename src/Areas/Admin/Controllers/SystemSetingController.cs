/*
 * Shows and saves the admin system settings. The GET action renders the values from
 * GetSystemSetingInfo. The POST action writes each submitted field to Configs, then re-renders the
 * view with a status message in ViewBag.Msg.
 */
using Angel.Common;
using Angel.Models;
using MiroRio.Controllers;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Web;
using System.Web.Mvc;

namespace MiroRio.Areas.Admin.Controllers
{
    public class SystemSetingController : ABaseController
    {


        public ActionResult Index(int? id)
        {
            return View(GetSystemSetingInfo());
        }
        [HttpPost]
        public ActionResult Index(SystemModel model)
        {
            try
            {
                Configs.SetValue("AngelSystemName", model.AngelSystemName);
                // A ticked checkbox posts "on". Any other value, including an absent one, is
                // stored as "false".
                Configs.SetValue("LogMonitor", model.LogMonitor == "on" ? "true" : "false");
                Configs.SetValue("AngelVersion", model.AngelVersion);
                Configs.SetValue("MaxFileUpload", model.MaxFileUpload);
                Configs.SetValue("UploadFileType", model.UploadFileType);
                Configs.SetValue("CopyRight", model.CopyRight);
            }
            catch (Exception ex)
            {
                // The writes run in order, so keys written before the failing one stay changed
                // even though the error message is shown.
                ViewBag.Msg = "Error:" + ex.Message;
                return View(GetSystemSetingInfo());
            }
            ViewBag.Msg = "修改成功！";

            return View(GetSystemSetingInfo());
        }

    }
}
