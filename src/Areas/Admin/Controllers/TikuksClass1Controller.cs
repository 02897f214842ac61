/*
 * Serves the admin pages for rows of AExam_TikuksClass. Add and Edit both fill a dropdown from
 * GetCategoryList, which keeps only rows whose ParentID is 0. Edit also loads one row by id and
 * hands it to the view together with the dropdown inside EditOjbectClass.
 */
using Angel.Models;
using MiroRio.Controllers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Mvc;

namespace MiroRio.Areas.Admin.Controllers
{
    public class TikuksClass1Controller : ABaseController
    {
        // GET: /Admin/TikuksClass1/

        public ActionResult Index()
        {
            return View();
        }

        // GET: /Admin/TikuksClass1/Fzmodify
        public ActionResult Fzmodify()
        {
            return View();
        }

        // GET: /Admin/TikuksClass1/Add

        public ActionResult Add()

        {
            List<MTikuClass> grid = GetCategoryList();
            var model = new SelectList(grid, "ID", "Name", 0);

            return View(model);
        }


        /// <summary>
        /// Passes the table name and filter as one SQL fragment to the "selectTikuFourClass"
        /// statement, then maps each row's ID and SortName into an MTikuClass. A query with no
        /// matching rows gives an empty list, so the dropdown is empty.
        /// </summary>
        public List<MTikuClass> GetCategoryList()
        {
            string param = " AExam_TikuksClass WHERE ParentID=0 ";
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

        public ActionResult Edit(int id)

        {

            // Because id is an int, only digits or a minus sign reach the fragment; for example,
            // id 5 gives " AExam_TikuksClass WHERE ID=5 ".
            string param = " AExam_TikuksClass WHERE ID=" + id + " ";
            DataTable dt = MyBll.GetDataTableToIDWhere("selectTikuFourClass", param);

            Angel.Models.TikuClass item = new Angel.Models.TikuClass();
            // If more than one row matches, the last one wins. If none matches, item stays as
            // newly constructed and the view still renders.
            foreach (DataRow row in dt.Rows)
            {
                item.ID = row["ID"].ToString();
                item.SortName = row["SortName"].ToString();
                item.ViewFlag = row["ViewFlag"].ToString();
                item.ParentID = row["ParentID"].ToString();
                item.Sequence = row["Sequence"].ToString();
                item.show = row["show"].ToString();
            }


            // The dropdown is the same top-level list that Add shows, with 0 passed as the
            // selected value.
            List<MTikuClass> grid = GetCategoryList();
            var model = new SelectList(grid, "ID", "Name", 0);
            EditOjbectClass tkss = new EditOjbectClass();
            tkss.Myselect = model;
            tkss.Tiku_class = item;

            return View(tkss);
        }

        // GET: /Admin/TikuksClass1/Details/5

        public ActionResult Details(int id)
        {
            return View();
        }

        // GET: /Admin/TikuksClass1/Create

        public ActionResult Create()
        {
            return View();
        }

        // POST: /Admin/TikuksClass1/Edit/5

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


        // POST: /Admin/TikuksClass1/Delete/5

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
    }
}
