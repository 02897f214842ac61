/*
 * Serves the admin manager-log page by returning its default view, with no model and no view data.
 */
using Angel.Common;
using Angel.DAL;
using Angel.Models;
using MiroRio.Controllers;
using System;
using System.Web;
using System.Web.Mvc;

namespace MiroRio.Areas.Admin.Controllers
{
    public class ManagerLogController : ABaseController
    {
        // GET: /Admin/ManagerLog/

        public ActionResult Index()
        {
            return View();
        }

    }
}
