/*
 * Serves admin maintenance of AExam_TikuksClass rows whose ParentID is 0: a paged search, add,
 * edit, single delete and batch delete. Each action passes MyBll a statement key with either a
 * where-clause text or an ordered parameter list, and replies with a JSON string whose code is 0
 * on success and 1 on failure. Deletes here affect only the category rows themselves.
 */
using Angel.Common;
using Angel.DAL;
using Angel.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace MiroRio.ControllersApi.Admin
{
    public class ATikuksClassApiController : BaseApiController
    {
        // GET api/<controller>
        public IEnumerable<string> Get(int id)
        {
            return new string[] { "value1", "value2" };
        }


        [HttpGet]
        public HttpResponseMessage list()
        {
            Dictionary<string, object> res = GetUrlParams();
            // The int conversion keeps page and limit numeric. A bad or missing value throws out
            // of list uncaught.
            string page = Convert.ToInt32(res["page"]).ToString();

            string limit = Convert.ToInt32(res["limit"]).ToString();
            // Doubled quotes keep the search text inside the LIKE pattern. A missing parameter
            // becomes "" and adds nothing.
            string sortName = (GetisParamvalue("sortName") ?? "").Replace("'", "''");
            string show = (GetisParamvalue("show") ?? "").Replace("'", "''");
            string textSql = " ";
            // The page query and this count text are both limited to ParentID=0. Each search
            // condition is appended to both, so the count matches the filtered rows.
            string sqlid = " AExam_TikuksClass where ParentID=0" + " and 1=1 ";
            if (sortName != "")
            {
                textSql = textSql + " and SortName like'%" + sortName + "%'";
                sqlid = sqlid + " and SortName like'%" + sortName + "%'";
            }
            if (show != "")
            {
                textSql = textSql + " and show like'%" + show + "%'";
                sqlid = sqlid + " and show like'%" + show + "%'";
            }
            // Pages are computed by skipping (page-1)*limit IDs in descending order. For example,
            // page 2 and limit 15 skip 15 IDs. The skip subquery takes the same text filters and
            // order as the page.
            string sql = " (select top " + limit + " * from AExam_TikuksClass where ParentID=0 and ID not in (select top ((" + page + "-1)*" + limit + ") ID from AExam_TikuksClass where ParentID=0 " + textSql + " order by ID desc) "
                + textSql + " order by ID desc) as b order by ID desc";
            DataTable dt = MyBll.GetDataTableToIDWhere("selectTikuFourClass", sql);
            // The count comes from the "total" column of the first row and is written raw into the
            // JSON.
            string sumtotal = MyBll.GetDataTableToIDWhere("selectcountTikuFourClass", sqlid).Rows[0]["total"].ToString();
            return GetJSONMessage("{\"code\":0,\"msg\": \"查询会员成功\",\"data\":" + ToJson(dt) + ",\"count\": " + sumtotal + "}");
        }
        
        [HttpPost]
        public HttpResponseMessage Postadd([FromBody]TikuksClass param)
        {
            string back = string.Empty;
            try
            {
                List<Object> insertParam = new List<object>();
                Dictionary<string, List<Object>> dic = new Dictionary<string, List<Object>>();
                
                // The order must match insertTikuFourClass, and the fourth entry is always "0,".
                // ParentID is stored as sent, but list shows only rows whose ParentID is 0.
                insertParam.Add(param.SortName);
                insertParam.Add(param.ViewFlag);
                insertParam.Add(param.ParentID);
                insertParam.Add("0,");
                insertParam.Add(param.Sequence);
                insertParam.Add(param.show);
                dic.Add("insertTikuFourClass", insertParam);
                int code = MyBll.InsUpdDelDataTableToParam(dic);

                if (code > 0)
                {
                    back = "{\"code\":0,\"msg\":\"添加分类成功！！\"}";
                }
                else
                {
                    back = "{\"code\":1,\"msg\":\"添加分类错误！！\"}";
                }
            }
            catch (Exception ex)
            {
                back = "{\"code\":1,\"msg\":\"添加分类错误！！\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuksClassApiController/Postadd([FromBody]AdminUser param)方法," + ex.ToString());
            }
            return GetJSONMessage(back);
        }

        [HttpPost]
        public HttpResponseMessage PostEdit([FromBody]TikuksClass param)
        {
            string back = string.Empty;
            try
            {
                List<Object> insertParam = new List<object>();
                Dictionary<string, List<Object>> dic = new Dictionary<string, List<Object>>();

                // ID comes first and there is no "0," entry, matching the order of
                // updataTikuFourClass.
                insertParam.Add(param.ID);
                insertParam.Add(param.SortName);
                insertParam.Add(param.ViewFlag);
                insertParam.Add(param.ParentID);
                insertParam.Add(param.Sequence);
                insertParam.Add(param.show);
                dic.Add("updataTikuFourClass", insertParam);
                int code = MyBll.InsUpdDelDataTableToParam(dic);

                if (code > 0)
                {
                    back = "{\"code\":0,\"msg\":\"修改分类成功！！\"}";
                }
                else
                {
                    back = "{\"code\":1,\"msg\":\"修改分类错误！！\"}";
                }

            }
            catch (Exception ex)
            {
                back = "{\"code\":1,\"msg\":\"修改分类错误！！\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuksClassApiController/PostEdit([FromBody]AdminUser param)方法," + ex.ToString());
            }
            return GetJSONMessage(back);
        }

        [HttpGet]
        public HttpResponseMessage Delete(int id)
        {
            string back = string.Empty;
            try
            {
                Dictionary<string, object> res = GetUrlParams();
                List<Object> insertParam = new List<object>();
                Dictionary<string, List<Object>> dic = new Dictionary<string, List<Object>>();
                // The ID is taken from the "id" URL parameter, not from the bound id argument.
                string param = res["id"].ToString();

                insertParam.Add(param);

                dic.Add("deleteTikuFourClass", insertParam);

                int code = MyBll.InsUpdDelDataTableToParam(dic);

                // A positive affected-row count means success. Deleting an ID that matches no row
                // gives code 1.
                if (code > 0)
                {
                    back = "{\"code\":0,\"msg\":\"删除分类成功！！\"}";
                }
                else
                {
                    back = "{\"code\":1,\"msg\":\"删除分类错误！！\"}";
                }

            }
            catch (Exception ex)
            {
                back = "{\"code\":1,\"msg\":\"删除分类错误！！\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuksClassApiController/Delete(int id)方法," + ex.ToString());
            }
            return GetJSONMessage(back);
        }


        [HttpGet]
        public HttpResponseMessage batchDelete(string idsStr)
        {
            string back = string.Empty;
            try
            {
                List<Object> insertParam = new List<object>();
                Dictionary<string, List<Object>> dic = new Dictionary<string, List<Object>>();
                // The trailing character is dropped and only numeric pieces are kept, so "3,4,x,"
                // becomes "3,4". An empty idsStr throws into the catch.
                string param = ToIdList(idsStr.Substring(0, idsStr.Length - 1).ToString());

                insertParam.Add(param);

                dic.Add("batchdeleteTikuFourClass", insertParam);

                int code = MyBll.InsUpdDelDataTableToParam(dic);

                if (code > 0)
                {
                    back = "{\"code\":0,\"msg\":\"删除分类成功！！\"}";
                }
                else
                {
                    back = "{\"code\":1,\"msg\":\"删除分类错误！！\"}";
                }

            }
            catch (Exception ex)
            {
                back = "{\"code\":1,\"msg\":\"删除分类错误！！\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuksClassApiController/Delete(int id)方法," + ex.ToString());
            }
            return GetJSONMessage(back);
        }


        /// <summary>
        /// Trims each comma-separated piece, keeps those that parse as long and rejoins them. Input
        /// with no numeric pieces returns "".
        /// </summary>
        private static string ToIdList(string ids)
        {
            List<string> list = new List<string>();
            foreach (string item in ids.Split(','))
            {
                long id;
                if (long.TryParse(item.Trim(), out id))
                {
                    list.Add(id.ToString());
                }
            }
            return string.Join(",", list);
        }

        // PUT api/<controller>/5
        public void Put(int id, [FromBody]string value)
        {
        }
    }
}
