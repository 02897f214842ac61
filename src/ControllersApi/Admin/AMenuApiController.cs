/*
 * Builds the admin navigation tree from the menu table. navList loads every menu row ordered by
 * orderid in one query. GetAllNodes then filters that in-memory table by parentid recursively,
 * starting from 0 for top-level entries. The menuNumber field decides which nodes start expanded
 * and checked.
 */
using Angel.Common;
using Angel.DAL;
using Angel.DAL.BaseDAL;
using Angel.Models;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace MiroRio.ControllersApi.Admin
{
    /// <summary>
    /// 后台菜单路由接口
    /// </summary>
    public class AMenuApiController : BaseApiController
    {
        // GET api/<controller>
        public IEnumerable<string> Get(int id)
        {
            return new string[] { "value1", "value2" };
        }
        /// <summary>
        /// 获取菜单路由列表
        /// </summary>
        [HttpGet]
        public HttpResponseMessage navList()
        {
            this.GetUrlParams();
            string sqlall = "  AExam_Menu order by orderid asc ";
            DataTable dt = MyBll.GetDataTableToIDWhere("selectMenuList", sqlall);
            List<TreeMenu> list = GetAllNodes("0", dt);
            return this.GetJSONMessage("{\"code\":0,\"msg\": \"查询菜单信息成功\",\"data\":" + ToJson(list) + "}");
        }
        // PUT api/<controller>/5
        public void Put(int id, [FromBody]string value)
        {
        }

        /// <summary>
        /// 递归生成菜单树
        /// </summary>
        /// <param name="ID">当前ID</param>
        /// <param name="dt">数据集</param>
        /// <returns></returns>
        private List<TreeMenu> GetAllNodes(string ID, DataTable dt)
        { //通过递归查询子节点
            List<TreeMenu> modlist = new List<TreeMenu>();
            // DataTable.Select filters in memory, so the whole tree costs one database query; ID
            // goes into the filter expression unquoted.
            DataRow[] column = dt.Select("parentid=" + ID);
            TreeMenu sm;
            foreach (var row in column)
            {
                sm = new TreeMenu();
                sm.title = row["menuname"].ToString();
                sm.href = row["menuurl"].ToString();
                sm.fontFamily = row["menucode"].ToString();
                sm.icon = row["menuicon"].ToString();
                // menuNumber rises only after a node's children are built, so each node on the
                // first-child chain from the first root to its first leaf still sees 1. With root
                // A, child A1 and grandchild A1a, all three start expanded and checked, while
                // A1a's next sibling sees 2 and does not.
                if (menuNumber == 1)
                {
                    sm.spread = true;
                    sm.isCheck = true;
                }
                else
                {
                    sm.spread = false;
                    sm.isCheck = false;
                }
                // children is set only when child rows exist, so leaf nodes keep it null.
                DataRow[] datarow = dt.Select("parentid=" + row["id"].ToString());
                if (datarow.Length > 0)
                {
                    sm.children = GetAllNodes(row["id"].ToString(), dt);
                }
                modlist.Add(sm);
                menuNumber++;
            }
            return modlist;
        }
        /// <summary>
        /// Counts nodes across the whole recursion of one controller instance, starting at 1.
        /// </summary>
        private int menuNumber = 1;
    }
}
