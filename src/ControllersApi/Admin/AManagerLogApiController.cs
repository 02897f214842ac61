/*
 * Serves the admin pages that list, filter and delete manager login log rows. Each action hands
 * MyBll a statement key plus either a SQL text fragment or a positional parameter list. It then
 * wraps the outcome in a hand-built JSON string, with code 0 for success and code 1 for failure.
 * list derives its paging and counting fragments from one optional user-name filter, and the two
 * deletes differ only in sending one ID or a comma-separated list.
 */
using Angel.Common;
using Angel.DAL;
using Angel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Data;

namespace MiroRio.ControllersApi.Admin
{
    /// <summary>
    /// 管理员登录日志接口控制器
    /// </summary>
    public class AManagerLogApiController : BaseApiController
    {
        // GET api/<controller>
        public IEnumerable<string> Get(int id)
        {
            return new string[] { "value1", "value2" };
        }
        /// <summary>
        /// 获取管理员登录日志列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage list()
        {
            // A missing page or limit key throws KeyNotFoundException and non-numeric text throws
            // FormatException; both escape the action. The Convert.ToInt32 round-trip lets only
            // integer text into the SQL.
            Dictionary<string, object> keyValuePairs = this.GetUrlParams();
            string page = Convert.ToInt32(keyValuePairs["page"]).ToString();//页码
            string limit = Convert.ToInt32(keyValuePairs["limit"]).ToString();
            // Single quotes are doubled, so O'Brien becomes O''Brien inside the LIKE literal; an
            // empty value skips the name filter.
            string sortName = SqlEscape(this.GetisParamvalue("sortName"));
            string sqlBuilder = " ";
            string sqlCount = " AExam_Admin_loginlog where 1=1 ";
            //用户名不为空
            if (sortName != "")
            {
                // The same condition goes into the paging fragment and the count tail, so count
                // matches the rows that can be paged.
                sqlBuilder += " and UserName like'%" + sortName + "%'";
                sqlCount += " and UserName like'%" + sortName + "%'";
            }
            // Pages by exclusion: the inner TOP takes the first (page-1)*limit IDs in descending
            // order and the outer TOP takes the next limit IDs outside them. For page 3, limit 10,
            // the 20 newest matching IDs are skipped and rows 21 to 30 return.
            string sql = " (select top " + limit + " * from AExam_Admin_loginlog where ID not in (select top ((" + page + "-1)*" + limit + ") ID from AExam_Admin_loginlog where 1=1 " + sqlBuilder + " order by ID desc) " + sqlBuilder + " order by ID desc) as b order by ID desc";

            DataTable dt = MyBll.GetDataTableToIDWhere("selectManagerLog", sql);

            string count = MyBll.GetDataTableToIDWhere("selectcountManagerLog", sqlCount).Rows[0]["total"].ToString();
            return this.GetJSONMessage("{\"code\":0,\"msg\": \"查询管理员登录日志成功\",\"data\":" + ToJson(dt) + ",\"count\": " + count + "}");
        }
        /// <summary>
        /// 删除管理员登录日志
        /// </summary>
        /// <param name="id">日志ID</param>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage Delete(int id)
        {
            string msg = string.Empty;
            try
            {
                Dictionary<string, object> keyValuePairs = this.GetUrlParams();
                List<Object> paralistsys = new List<object>();
                Dictionary<string, List<Object>> hashSetsys = new Dictionary<string, List<object>>();

                // The ID comes as text from the URL parameters under "id".
                string deleteid = keyValuePairs["id"].ToString();

                paralistsys.Add(deleteid);
                hashSetsys.Add("deleteManagerLog", paralistsys);
                // A positive affected-row count gives code 0; zero rows, such as an ID already
                // gone, gives code 1.
                int execline = MyBll.InsUpdDelDataTableToParam(hashSetsys);
                if (execline > 0)
                {
                    msg = "{\"code\":0,\"msg\":\"删除信息成功！！\"}";
                }
                else
                {
                    msg = "{\"code\":1,\"msg\":\"删除信息错误！！\"}";
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged in full through FileLog and reported as the same code 1
                // body.
                msg = "{\"code\":1,\"msg\":\"删除信息错误！！\"}";
                Angel.Common.FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/AManagerLogApiController/Delete(int id)方法," + ex.ToString());
            }
            return this.GetJSONMessage(msg);
        }

        /// <summary>
        /// 批量删除管理员登录日志
        /// </summary>
        /// <param name="idsStr"></param>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage batchDelete(string idsStr)
        {
            string msg = string.Empty;
            try
            {

                List<Object> paralistsys = new List<object>();
                Dictionary<string, List<Object>> hashSetsys = new Dictionary<string, List<object>>();

                // The last character is dropped as a trailing separator, so "3,5,8," becomes
                // "3,5,8" and is sent as one parameter. An empty string makes Substring throw,
                // which the catch reports as code 1.
                string ids = idsStr.Substring(0, idsStr.Length - 1).ToString();
                paralistsys.Add(ids);
                hashSetsys.Add("batchdeleteManagerLog", paralistsys);
                int execline = MyBll.InsUpdDelDataTableToParam(hashSetsys);
                if (execline > 0)
                {
                    msg = "{\"code\":0,\"msg\":\"删除信息成功！！\"}";
                }
                else
                {
                    msg = "{\"code\":1,\"msg\":\"删除信息错误！！\"}";
                }
            }
            catch (Exception ex)
            {
                msg = "{\"code\":1,\"msg\":\"删除信息错误！！\"}";
                Angel.Common.FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/AManagerLogApiController/Delete(int id)方法," + ex.ToString());
            }
            return this.GetJSONMessage(msg);
        }
        // PUT api/<controller>/5
        public void Put(int id, [FromBody]string value)
        {
        }
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
