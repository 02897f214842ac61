/*
 * Serves the admin endpoints for question-bank categories in AExam_TikuClass. It offers a paged
 * list of root categories, a list of all non-root categories, add, edit, single and batch delete.
 * Each action either builds a SQL text fragment for MyBll.GetDataTableToIDWhere or an ordered
 * value list under a statement name for MyBll.InsUpdDelDataTableToParam. Results are wrapped in a
 * hand-built JSON string where code 0 means success and 1 means failure. Write actions catch and
 * log exceptions through FileLog, while list actions let them escape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Angel.Common;
using Angel.Models;
using System.Data;

namespace MiroRio.ControllersApi.Admin
{
    /// <summary>
    /// Admin API over the category table; root categories are those with ParentID=0.
    /// </summary>
    public class ATikuClassApiController : BaseApiController
    {
        // GET api/<controller>
        public IEnumerable<string> Get(int id)
        {
            return new string[] { "value1", "value2" };
        }
        /// <summary>
        /// 数据列表
        /// </summary>
        [HttpGet]
        public HttpResponseMessage list()
        {
            Dictionary<string, object> paramMap = GetUrlParams();
            // page and limit are normalized to integer text before being spliced into SQL. Bad or
            // missing values throw, and nothing here catches them.
            string page = int.Parse(paramMap["page"].ToString()).ToString();
            string limit = int.Parse(paramMap["limit"].ToString()).ToString();
            // The sortName and show values have their quotes doubled because each goes inside a
            // quoted LIKE pattern. Empty means no filter.
            string sortName = SqlText(GetisParamvalue("sortName"));
            string show = SqlText(GetisParamvalue("show"));
            string sWhere = " ";
            // The count is limited to root categories, so child categories never add to the total.
            string sWhereCount = " AExam_TikuClass where ParentID=0 and 1=1 ";

            #region "绑定条件查询"
            if (sortName != "")
            {
                sWhere = sWhere + " and SortName like'%" + sortName + "%'";
                sWhereCount = sWhereCount + " and SortName like'%" + sortName + "%'";
            }
            if (show != "")
            {
                sWhere = sWhere + " and show like'%" + show + "%'";
                sWhereCount = sWhereCount + " and show like'%" + show + "%'";
            }
            #endregion

            // The ParentID=0 condition appears in both the outer and inner selects, so paging
            // skips only root IDs. Page 2 with limit 15 skips the newest 15 root IDs and returns
            // the next 15 under the same filters.
            string sWhereIdIn = " (select top " + limit + " * from AExam_TikuClass where ParentID=0 and ID not in (select top ((" + page + "-1)*" + limit + ") ID from AExam_TikuClass where ParentID=0 " + sWhere + " order by ID desc) " + sWhere + " order by ID desc) as b order by ID desc";
            DataTable dt = MyBll.GetDataTableToIDWhere("selectTikuClass", sWhereIdIn);
            // The total is read from the total column of the first row. An empty result would
            // throw.
            string strcount = MyBll.GetDataTableToIDWhere("selectcountTikuClass", sWhereCount).Rows[0]["total"].ToString();
            return GetJSONMessage("{\"code\":0,\"msg\": \"查询会员成功\",\"data\":" + ToJson(dt) + ",\"count\": " + strcount + "}");
        }


        /// <summary>
        /// 题库二级分类数据
        /// </summary>
        [HttpGet]
        public HttpResponseMessage getClassList()
        {
            // Every category with a non-zero ParentID is returned at once, without paging and
            // without a ViewFlag check.
            string sWheresql = " AExam_TikuClass WHERE ParentID<>0 "; 
            DataTable dt = MyBll.GetDataTableToIDWhere("selectTikuClass", sWheresql);

            return GetJSONMessage("{\"code\":0,\"msg\": \"试题分类\",\"data\":" + ToJson(dt) + "}");
        }

        /// <summary>
        /// 添加题库分类
        /// </summary>
        [HttpPost]
        public HttpResponseMessage Postadd([FromBody]TikuClass param)
        {
            string jsonstr = string.Empty;
                try
                {
                    // Values are positional and must match the parameter order of insertTikuClass.
                    // The fourth slot is a fixed literal, not request data.
                    List<Object> values = new List<object>();
                    Dictionary<string, List<object>> paramMap = new Dictionary<string, List<object>>();
                    values.Add(param.SortName);
                    values.Add(param.ViewFlag);
                    values.Add(param.ParentID);
                    values.Add("0,");
                    values.Add(param.Sequence);
                    values.Add(param.show);
                    
                    paramMap.Add("insertTikuClass", values);

                    // Any affected row counts as success. Exceptions, including a null param, are
                    // caught and answered with code 1.
                    int ic = MyBll.InsUpdDelDataTableToParam(paramMap);//执行添加
                    if (ic > 0)
                    {
                        jsonstr = "{\"code\":0,\"msg\":\"添加分类成功！！\"}";
                    }
                    else
                    {
                        jsonstr = "{\"code\":1,\"msg\":\"添加分类错误！！\"}";
                    }
                }
                catch (Exception ex)
                {
                    jsonstr = "{\"code\":1,\"msg\":\"添加分类错误！！\"}";
                    FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuClassApiController/Postadd([FromBody]AdminUser param)方法," + ex.ToString());
                }
           

            return GetJSONMessage(jsonstr);
        }

        /// <summary>
        /// 修改分类
        /// </summary>
        [HttpPost]
        public HttpResponseMessage PostEdit([FromBody]TikuClass param)
        {
            string jsonstr = string.Empty;
                try
                {
                    List<Object> values = new List<object>();
                    Dictionary<string, List<object>> paramMap = new Dictionary<string, List<object>>();
                    // updataTikuClass takes ID first, then the same fields as an insert minus the
                    // fixed fourth value.
                    values.Add(param.ID);
                    values.Add(param.SortName);
                    values.Add(param.ViewFlag);
                    values.Add(param.ParentID);
                    values.Add(param.Sequence);
                    values.Add(param.show);

                    paramMap.Add("updataTikuClass", values);

                    int ic = MyBll.InsUpdDelDataTableToParam(paramMap);//执行修改
                    if (ic > 0)
                    {
                        jsonstr = "{\"code\":0,\"msg\":\"修改分类成功！！\"}";
                    }
                    else
                    {
                        jsonstr = "{\"code\":1,\"msg\":\"修改分类错误！！\"}";
                    }
                }
                catch (Exception ex)
                {
                    jsonstr = "{\"code\":1,\"msg\":\"修改分类错误！！\"}";
                    FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuClassApiController/PostEdit([FromBody]AdminUser param)方法," + ex.ToString());
                }
            
            return GetJSONMessage(jsonstr);
        }

        /// <summary>
        /// 删除
        /// </summary>
        [HttpGet]
        public HttpResponseMessage Delete(int id)
        {
            string jsonstr = string.Empty;
            try
            {
                Dictionary<string, object> paramMap = GetUrlParams();
                List<Object> values = new List<object>();
                Dictionary<string, List<object>> paramMap_del = new Dictionary<string, List<object>>();
                // The category to delete is read from the "id" query value; the id parameter is
                // not used.
                string ids = paramMap["id"].ToString();

                values.Add(ids);
                paramMap_del.Add("deleteTikuClass", values);

                int j = MyBll.InsUpdDelDataTableToParam(paramMap_del);//执行删除
                if (j > 0)
                {
                    jsonstr = "{\"code\":0,\"msg\":\"删除分类成功！！\"}";
                }
                else
                {
                    jsonstr = "{\"code\":1,\"msg\":\"删除分类错误！！\"}";
                }
            }
            catch (Exception ex)
            {
                jsonstr = "{\"code\":1,\"msg\":\"删除分类错误！！\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuClassApiController/Delete(int id)方法," + ex.ToString());
            }
            return GetJSONMessage(jsonstr);
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        [HttpGet]
        public HttpResponseMessage batchDelete(string idsStr)
        {
            string jsonstr = string.Empty;
            try
            {
                List<Object> values = new List<object>();
                Dictionary<string, List<object>> paramMap_del = new Dictionary<string, List<object>>();
                // The final character is dropped as a trailing separator, so "4,9," becomes "4,9".
                // Empty or null input throws and is caught as code 1.
                string ids = idsStr.Substring(0, idsStr.Length - 1).ToString();

                values.Add(ids);
                paramMap_del.Add("batchdeleteTikuClass", values);

                // The whole trimmed ID text is passed as one value to batchdeleteTikuClass. Any
                // affected row counts as success.
                int j = MyBll.InsUpdDelDataTableToParam(paramMap_del);//执行删除
                if (j > 0)
                {
                    jsonstr = "{\"code\":0,\"msg\":\"删除分类成功！！\"}";
                }
                else
                {
                    jsonstr = "{\"code\":1,\"msg\":\"删除分类错误！！\"}";
                }
            }
            catch (Exception ex)
            {
                jsonstr = "{\"code\":1,\"msg\":\"删除分类错误！！\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuClassApiController/Delete(int id)方法," + ex.ToString());
            }

            return GetJSONMessage(jsonstr);
        }
        // PUT api/<controller>/5
        public void Put(int id, [FromBody]string value)
        {
        }

        private static string SqlText(string value)
        {
            // Each single quote is doubled so the value stays inside its quoted LIKE literal. Null
            // is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
