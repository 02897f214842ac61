/*
 * Builds the question-class lists shown to a logged-in user. Index lists the top-level classes
 * granted to the user through AExam_MemberRole, and Project lists the children of the class id
 * passed as "lib". Both take the class table from BaseController's subject-based helper, pass a
 * SQL fragment to MyBll and copy each row into a TikuClass. On failure they log the exception and
 * give the view a null model, which the view must handle.
 */
using Angel.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Mvc;

namespace MiroRio.Controllers
{
    /// <summary>
    /// This is the view model for Index and Project, and Project also puts the raw "lib" query
    /// value in lib.
    /// </summary>
    public class UOjbectClass
    {
        public List<TikuClass> Tikulist { get; set; }
        public List<TikuNumber> tikunumberlist { get; set; }
        public string lib { get; set; }
    }
    public class HomeController : BaseController
    {
        public ActionResult Index()
        {
            UOjbectClass ItemObject = new UOjbectClass();
            try
            {
                var uname = Session["uname"];
                // This repeats the session check that BaseController.OnActionExecuting makes
                // before the action runs.
                if (uname == null)
                {
                    return RedirectToAction("Account", "Login");
                }
                
                string uid = Session["uid"] == null ? "" : Session["uid"].ToString();
                ViewBag.AngelSystemName = Angel.Common.Configs.GetValue("AngelSystemName");

                string ttable = getUserTikuClassTable();
                // The fragment sets the table, join and filter. ParentID=0 keeps top-level
                // classes, ViewFlag=1 keeps visible ones, and the join on b.Userid keeps classes
                // linked to this user, ordered by Sequence.
                string sql = " " + ttable + " as a right join AExam_MemberRole b on a.ID=b.TikuClassid  WHERE 1=1 and b.Userid=" + uid + " and ViewFlag=1 and ParentID=0 order by Sequence asc";
          


                DataTable dt = MyBll.GetDataTableToIDWhere("selectTikuClass_user", sql);
                List<TikuClass> li = new List<TikuClass>();
                // Every column is copied as a string, and a DBNull value becomes an empty string
                // through ToString.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    TikuClass tc = new TikuClass();
                    tc.ID = dt.Rows[i]["ID"].ToString();
                    tc.SortName = dt.Rows[i]["SortName"].ToString();
                    tc.ViewFlag = dt.Rows[i]["ViewFlag"].ToString();
                    tc.ParentID = dt.Rows[i]["ParentID"].ToString();
                    tc.Sequence = dt.Rows[i]["Sequence"].ToString();
                    tc.show = dt.Rows[i]["show"].ToString();
                    li.Add(tc);
                }
                ItemObject.Tikulist = li;
               
            }
            catch (Exception ex)
            {
                // A null model tells the view that loading failed; the exception text goes only to
                // the log.
                ItemObject = null;
                Angel.Common.FileLog.WriteLog("Error：调用 MiroRio.Controllers/HomeController/Index()方法," + ex.ToString());
            }
            return View(ItemObject);

        }


        
        public ActionResult Project()
        {


            var uname = Session["uname"];
            if (uname == null)
            {
                return RedirectToAction("Account", "Login");
            }
            UOjbectClass ItemObject = new UOjbectClass();
            try
            {
                string lib = GetisParamvalue("lib");
                string uid = Session["uid"] == null ? "" : Session["uid"].ToString();

                int libId;
                // A non-numeric lib returns the view with a null model before any query runs, and
                // that includes the empty string from a missing parameter. For example, lib=12
                // goes on and lib=abc stops here.
                if (!int.TryParse(lib, out libId))
                {
                    ItemObject = null;
                    return View(ItemObject);
                }

                string ttable = getUserTikuClassTable();
                // This is the same query as Index except that ParentID is the parsed libId, so it
                // returns the children of that class.
                string sql = " " + ttable + " as a right join AExam_MemberRole b on a.ID=b.TikuClassid  WHERE 1=1 and b.Userid=" + uid + " and ViewFlag=1 and ParentID=" + libId + " order by Sequence asc";
               
                DataTable dt = MyBll.GetDataTableToIDWhere("selectTikuClass_user", sql);
                List<TikuClass> li = new List<TikuClass>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    TikuClass tc = new TikuClass();
                    tc.ID = dt.Rows[i]["ID"].ToString();
                    tc.SortName = dt.Rows[i]["SortName"].ToString();
                    tc.ViewFlag = dt.Rows[i]["ViewFlag"].ToString();
                    tc.ParentID = dt.Rows[i]["ParentID"].ToString();
                    tc.Sequence = dt.Rows[i]["Sequence"].ToString();
                    tc.show = dt.Rows[i]["show"].ToString();
                    li.Add(tc);
                }
                ItemObject.Tikulist = li;
                ItemObject.lib = lib;

            }
            catch (Exception ex)
            { 
                ItemObject = null;
                Angel.Common.FileLog.WriteLog("Error：调用 MiroRio.Controllers/HomeController/ Project()方法," + ex.ToString());
            }
            return View(ItemObject);
        }

        /// <summary>
        /// This action has no session check of its own, but the one in BaseController still runs
        /// before it.
        /// </summary>
        public ActionResult FZKS()
        {
            ViewBag.AngelSystemName = Angel.Common.Configs.GetValue("AngelSystemName");
            return View();
        }

        public ActionResult Contact()
        {
            ViewBag.Message = "Your contact page.";

            return View();
        }
    }
}
