/*
 * Serves admin maintenance of AExam_TikuClass rows whose ParentID is not 0: a paged search, add,
 * edit, single delete and batch delete. It also offers a listing and a setter for per-category
 * quantities kept in AExam_FzksInfo. Each action passes MyBll a statement key with a where-clause
 * text or an ordered parameter list, and answers with a JSON string whose code is 0 on success and
 * 1 on failure. Postaddfz keeps the sum of all category quantities at or below 100. It reads the
 * current total, then either updates the category's existing row or inserts a new one, and rejects
 * any value that would push the sum past 100.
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
    /// <summary>
    /// GetUrlParams, GetisParamvalue, ToJson, GetJSONMessage and MyBll are used here but not
    /// declared in this class, so they come from BaseApiController.
    /// </summary>
    public class ATikuClass1ApiController : BaseApiController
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
            // page and limit pass through an int conversion, so only a number reaches the SQL. A
            // bad or missing value throws out of list uncaught.
            string page = Convert.ToInt32(res["page"]).ToString();

            string limit = Convert.ToInt32(res["limit"]).ToString();
            // Quotes are doubled so the search text stays inside the quoted LIKE pattern. An
            // absent parameter becomes "" and adds no condition.
            string sortName = (GetisParamvalue("sortName") ?? "").Replace("'", "''");
            string show = (GetisParamvalue("show") ?? "").Replace("'", "''");
            string textSql = " ";
            // The count's where-text repeats the page query's ParentID <> 0 filter. Each search
            // condition is appended to both textSql and sqlid, so the count covers the same rows
            // as the pages.
            string sqlid = " AExam_TikuClass where ParentID <> 0 " + " and 1=1 ";
            if (sortName != "")
            {
                textSql = textSql + " and SortName like'%" + sortName + "%'";
                sqlid = sqlid + " and SortName like'%" + sortName + "%'";
            }
            if (show != "")
            {
                // show is matched as a substring, so a search for "1" also matches values such as
                // "10".
                textSql = textSql + " and show like'%" + show + "%'";
                sqlid = sqlid + " and show like'%" + show + "%'";
            }
            // Paging skips the first (page-1)*limit IDs in descending order, then takes limit
            // rows. For example, page 3 and limit 10 skip 20 IDs. The skip subquery takes the same
            // filters and order as the page.
            string sql = " (select top " + limit + " * from AExam_TikuClass where ParentID <> 0 and ID not in (select top ((" + page + "-1)*" + limit + ") ID from AExam_TikuClass where ParentID <> 0 " + textSql + " order by ID desc) "
                + textSql + " order by ID desc) as b order by ID desc";
            DataTable dt = MyBll.GetDataTableToIDWhere("selectTikuClass", sql);
            // The count is read from the "total" column of the first row and written into the JSON
            // as raw text.
            string sumtotal = MyBll.GetDataTableToIDWhere("selectcountTikuClass", sqlid).Rows[0]["total"].ToString();
            return GetJSONMessage("{\"code\":0,\"msg\": \"查询会员成功\",\"data\":" + ToJson(dt) + ",\"count\": " + sumtotal + "}");
        }

        [HttpGet]
        public HttpResponseMessage fzlist()
        {
            // The left join keeps every category with ParentID <> 0, including those without an
            // AExam_FzksInfo row. The same text goes to both the row statement and the count
            // statement, and no paging is applied.
            string sql = " AExam_TikuClass a left join dbo.AExam_FzksInfo b on a.ID=b.SortId where ParentID <> 0 ";
            DataTable dt = MyBll.GetDataTableToIDWhere("selectTikuClassOrFzlist", sql);
            string sumtotal = MyBll.GetDataTableToIDWhere("selectTikuClassOrFzlistCount", sql).Rows[0]["total"].ToString();
            return GetJSONMessage("{\"code\":0,\"msg\": \"查询仿真分类数量设置信息成功\",\"data\":" + ToJson(dt) + ",\"count\": " + sumtotal + "}");
        }


        [HttpPost]
        public HttpResponseMessage Postadd([FromBody]TikuClass param)
        {
            string back = string.Empty;
            try
            {
                List<Object> insertParam = new List<object>();
                Dictionary<string, List<Object>> dic = new Dictionary<string, List<Object>>();

                // The order of these values must match the insertTikuClass statement. The fourth
                // value is always the fixed text "0,".
                insertParam.Add(param.SortName);
                insertParam.Add(param.ViewFlag);
                insertParam.Add(param.ParentID);
                insertParam.Add("0,");
                insertParam.Add(param.Sequence);
                insertParam.Add(param.show);
                dic.Add("insertTikuClass", insertParam);
                // A positive affected-row count means success; 0 gives code 1.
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
                back = "";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuClassApiController/Postadd([FromBody]AdminUser param)方法," + ex.ToString());
            }
            return GetJSONMessage(back);
        }

        [HttpPost]
        public HttpResponseMessage PostEdit([FromBody]TikuClass param)
        {
            string back = string.Empty;
            try
            {
                List<Object> insertParam = new List<object>();
                Dictionary<string, List<Object>> dic = new Dictionary<string, List<Object>>();

                // The update values lead with ID and leave out the fixed "0," entry, so their
                // order follows updataTikuClass.
                insertParam.Add(param.ID);
                insertParam.Add(param.SortName);
                insertParam.Add(param.ViewFlag);
                insertParam.Add(param.ParentID);
                insertParam.Add(param.Sequence);
                insertParam.Add(param.show);
                dic.Add("updataTikuClass", insertParam);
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
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuClassApiController/PostEdit([FromBody]AdminUser param)方法," + ex.ToString());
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
                // The ID is read from the "id" URL parameter, not from the bound id argument. Only
                // the category row is deleted; no AExam_FzksInfo row is touched here.
                string param = res["id"].ToString();

                insertParam.Add(param);

                dic.Add("deleteTikuClass", insertParam);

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
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuClassApiController/Delete(int id)方法," + ex.ToString());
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
                // The final character is cut off before filtering, so "12,15," becomes "12,15". An
                // empty idsStr throws, and the catch returns code 1.
                string param = ToIdList(idsStr.Substring(0, idsStr.Length - 1).ToString());

                insertParam.Add(param);

                dic.Add("batchdeleteTikuClass", insertParam);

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
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuClassApiController/Delete(int id)方法," + ex.ToString());
            }
            return GetJSONMessage(back);
        }


        /// <summary>
        /// Sets one category's quantity so that the quantities of all categories add up to at most
        /// 100. For example, with a current total of 90, a new category may take at most 10. A
        /// category that already holds 30 may be set to at most 100-(90-30)=40. A current total
        /// above 100 rejects every request.
        /// </summary>
        [HttpPost]
        public HttpResponseMessage Postaddfz([FromBody]TikuClassFz param)
        {
            string back = string.Empty;
            try
            {
                List<Object> insertParam = new List<object>();
                Dictionary<string, List<Object>> dic = new Dictionary<string, List<Object>>();
                int code = 0;
                // 判断总数量
                DataTable dtcount = MyBll.GetDataTableToID("selectTikuClassOrFzlistSumNumber"); 
                // A null table, or an empty "total" (a DBNull value converts to ""), counts as 0.
                // A table with no rows would throw and end in the catch.
                int sumcount = dtcount != null && dtcount.Rows[0]["total"].ToString()!=""? Convert.ToInt32(dtcount.Rows[0]["total"]):0;
                
                // Totals up to 100 pass this gate. At exactly 100, only values that keep the sum
                // at 100 or below get through the checks that follow.
                if (sumcount<101)
                {
                    // 判断是否已有数据
                    DataTable dt = MyBll.GetDataTableToIDWhere("isselectTikuClassOrFzInfo", " where SortId='" + Convert.ToString(param.SortId).Replace("'", "''") + "'");
                    // An existing row for this SortId means the request is an update. SortId is
                    // placed in the where-text with its quotes doubled.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Column 1 of the existing row is taken as this category's current
                        // quantity and subtracted from the total before the check, so a category
                        // can keep or lower its own share.
                        if (Convert.ToInt32(param.Fzks_percentage) > (100 - (sumcount - Convert.ToInt32(dt.Rows[0][1]))))
                        {
                            back = "{\"code\":1,\"msg\":\"修改分类仿真数量错误！！抽题数量需要控制到100.\"}";
                        }
                        else
                        {
                            insertParam.Add(param.SortId);
                            insertParam.Add(param.Fzks_percentage);
                            dic.Add("updateTikuClassOrFzlist", insertParam);
                            code = MyBll.InsUpdDelDataTableToParam(dic);
                            if (code > 0)
                            {
                                back = "{\"code\":0,\"msg\":\"修改分类仿真数量成功！！\"}";
                            }
                            else
                            {
                                back = "{\"code\":1,\"msg\":\"修改分类仿真数量错误！！\"}";
                            }
                        }
                    }
                    else
                    {
                        // When the category has no row yet, it may take only the room left under
                        // 100.
                        if (Convert.ToInt32(param.Fzks_percentage) > (100 - sumcount))
                        {
                            back = "{\"code\":1,\"msg\":\"新增分类仿真数量错误！！抽题数量需要控制到100.\"}";
                        }
                        else
                        {
                            // A new GUID string keys the inserted row. SortId, the quantity, a
                            // fixed label and the creation time follow, in the order
                            // insertTikuClassOrFzlist expects.
                            string getid = Guid.NewGuid().ToString();
                            insertParam.Add(getid); 
                            insertParam.Add(param.SortId);
                            insertParam.Add(param.Fzks_percentage);
                            insertParam.Add("仿真题设置数量");
                            insertParam.Add(DateTime.Now.ToString());
                            dic.Add("insertTikuClassOrFzlist", insertParam);
                            code = MyBll.InsUpdDelDataTableToParam(dic);
                            if (code > 0)
                            {
                                back = "{\"code\":0,\"msg\":\"新增分类仿真数量成功！！\"}";
                            }
                            else
                            {
                                back = "{\"code\":1,\"msg\":\"新增分类仿真数量错误！！\"}";
                            }
                        }
                    }
                }
                else
                {
                    back = "{\"code\":1,\"msg\":\"添加分类仿真数量失败！请输入抽取数量小于等于100的数据。\"}";
                }

            }
            catch (Exception ex)
            {
                back = "{\"code\":1,\"msg\":\"新增分类仿真数量错误！！\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuClassApiController/Postaddfz([FromBody]TikuClassFz param)方法," + ex.ToString());
            }
            return GetJSONMessage(back);
        }

        /// <summary>
        /// Trims each comma-separated piece, keeps those that parse as long and rejoins them with
        /// commas. Input with no numeric pieces returns "".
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
