/*
 * Serves the admin pages for rows of AExam_Tikuks. Add and Edit both put the upload size limit and
 * the allowed file types from Configs into ViewBag, and both build a dropdown of child categories
 * from GetCategoryList. Edit also loads one row by id through the "selectTikuFour" statement and
 * wraps it with the dropdown in EditOjbectClasstkks.
 */
using Angel.Common;
using Angel.Models;
using MiroRio.Controllers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Mvc;

namespace MiroRio.Areas.Admin.Controllers
{
    public class TikuksController : ABaseController
    {


        // GET: /Admin/Tikuks/

        public ActionResult Index()
        {
            return View();
        }


        public ActionResult Add()
        {
            // These are the same Configs keys that SystemSetingController saves, so a change there
            // shows up the next time this page loads.
            ViewBag.MaxFileUpload = Configs.GetValue("MaxFileUpload");
            ViewBag.UploadFileType = Configs.GetValue("UploadFileType");
            List<MTikuClass> grid = GetCategoryList();
            var model = new SelectList(grid, "ID", "Name", 0);

            return View(model);
        }

        public ActionResult Edit(int id)
        {
            ViewBag.MaxFileUpload = Configs.GetValue("MaxFileUpload");
            ViewBag.UploadFileType = Configs.GetValue("UploadFileType");


            // id is an int, so the fragment holds only digits or a sign; for example, id 12 gives
            // " AExam_Tikuks WHERE ID=12 ".
            string param = " AExam_Tikuks WHERE ID=" + id + " ";
            DataTable dt = MyBll.GetDataTableToIDWhere("selectTikuFour", param);

            Angel.Models.Tikuks values = new Angel.Models.Tikuks();
            // Every column goes through ToString, so a DBNull value becomes an empty string. With
            // several matching rows the last one wins; with none, values stays as newly
            // constructed.
            foreach (DataRow row in dt.Rows)
            {
                values.ID = row["ID"].ToString();
                values.TRY_SUBJECT = row["TRY_SUBJECT"].ToString();
                values.TRY_KEY = row["TRY_KEY"].ToString();
                values.a = row["a"].ToString();
                values.b = row["b"].ToString();
                values.c = row["c"].ToString();
                values.d = row["d"].ToString();
                values.CLASS = row["CLASS"].ToString();
                values.img = row["img"].ToString();
                values.voice = row["voice"].ToString();
                values.video = row["video"].ToString();
                values.SortID = row["SortID"].ToString();
                values.SortPath = row["SortPath"].ToString();
                values.AddTime = row["AddTime"].ToString();
                values.display = row["display"].ToString();
                values.qustType = row["qustType"].ToString();
                values.Sequence = row["Sequence"].ToString();
            }


            // Edit reuses the child-category list from Add, so the dropdown offers the same
            // choices on both pages.
            List<MTikuClass> grid = GetCategoryList();
            var model = new SelectList(grid, "ID", "Name", 0);
            EditOjbectClasstkks tikuuks = new EditOjbectClasstkks();
            tikuuks.Myselect = model;
            tikuuks.tikus = values;

            return View(tikuuks);
        }

        // GET: /Admin/Tikuks/Details/5

        public ActionResult Details(int id)
        {
            return View();
        }

        // GET: /Admin/Tikuks/Create

        public ActionResult Create()
        {
            return View();
        }

        // POST: /Admin/Tikuks/Edit/5

        [HttpPost]
        public ActionResult Edit(int id, FormCollection collection)
        {
            try
            {
                return RedirectToAction("Index");
            }
            catch
            {
                return View();
            }
        }

        // POST: /Admin/Tikuks/Delete/5

        [HttpPost]
        public ActionResult Delete(int id, FormCollection collection)
        {
            try
            {
                return RedirectToAction("Index");
            }
            catch
            {
                return View();
            }
        }

        /// <summary>
        /// Differs from the method of the same name in TikuksClass1Controller only in its filter.
        /// ParentID&lt;&gt;0 keeps the child categories and drops every top-level one, the opposite
        /// of that list.
        /// </summary>
        public List<MTikuClass> GetCategoryList()
        {
            string param = " AExam_TikuksClass WHERE ParentID<>0 ";
            DataTable dt = MyBll.GetDataTableToIDWhere("selectTikuFourClass", param);
            List<MTikuClass> _MTikuClass = new List<MTikuClass>();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string id = dt.Rows[i]["ID"].ToString();
                string name = dt.Rows[i]["SortName"].ToString();
                _MTikuClass.Add(new MTikuClass
                {
                    ID = id,
                    Name = name,
                });
            }
            return _MTikuClass;
        }
    }
}
