/*
 * Serves the admin question bank in AExam_Tiku: a paged search, add, edit, single delete and batch
 * delete, each answering with a JSON string whose code is 0 on success and 1 on failure. Every
 * database call goes to MyBll as a statement key plus either a where-clause text or a positional
 * parameter list, so the order of values added to each list must match the keyed statement.
 * Questions are tied to categories through link rows. Add and edit first write the question row,
 * then batchInsertKemuoneTiku clears that question's links and rebuilds them from the
 * comma-separated SortID. Deletes remove the question first and clean up its links only when that
 * removal reports affected rows.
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
    public class ATikuApiController : BaseApiController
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
            // page and limit are converted to int and back to text, so only a number is spliced
            // into the paging SQL. A non-numeric value throws a FormatException and a missing key
            // throws a KeyNotFoundException; neither is caught in this method.
            string page = Convert.ToInt32(res["page"]).ToString();

            string limit = Convert.ToInt32(res["limit"]).ToString();
            // Doubling each single quote keeps the search text inside the quoted LIKE pattern. A
            // missing parameter becomes "" and adds no condition.
            string sortName = (GetisParamvalue("sortName") ?? "").Replace("'", "''");
            string show = (GetisParamvalue("show") ?? "").Replace("'", "''");
            // textSql holds only the extra conditions, which both the page query and its skip
            // subquery share. sqlid is the full table-plus-where text for the count. Every
            // condition must go into both, or the count will not match the filtered pages.
            string textSql = " ";
            string sqlid = " AExam_Tiku where 1=1 ";
            if (sortName != "")
            {
                textSql = textSql + " and TRY_SUBJECT like'%" + sortName + "%'";
                sqlid = sqlid + " and TRY_SUBJECT like'%" + sortName + "%'";
            }
            if (show != "")
            {
                // The show text is tested against columns a, b, c and d together, so a row matches
                // when any one of the four contains it.
                textSql = textSql + " and (a like'%" + show + "%' or b like'%" + show + "%' or c like'%" + show + "%'"
                    + "or d like'%" + show + "%') ";
                sqlid = sqlid + " and (a like'%" + show + "%' or b like'%" + show + "%' or c like'%" + show + "%'"
                   + "or d like'%" + show + "%') ";
            }
            // Unlike the category lists, there is no ParentID filter here. The skip subquery takes
            // the same text filters and order as the page.
            string sql = " (select top " + limit + " * from AExam_Tiku where" 
                        + " ID not in (select top ((" + page + "-1)*" + limit + ") ID from AExam_Tiku where 1=1 " + textSql + " order by ID desc) "
            + textSql + " order by ID desc) as b order by ID desc ";
            // With page 1 the skip subquery is "top 0" and skips nothing. With page 4 and limit 20
            // it skips the 60 newest matching IDs, so the page holds the 61st to 80th newest.
            DataTable dt = MyBll.GetDataTableToIDWhere("selectTiku_one", sql);
            // The count is read from the "total" column of the first row. A result with no rows
            // would throw here.
            string sumtotal = MyBll.GetDataTableToIDWhere("selectcountTiku_one", sqlid).Rows[0]["total"].ToString();
            // The count is written into the JSON as raw text. The page rows are serialized by
            // ToJson.
            return GetJSONMessage("{\"code\":0,\"msg\": \"查询会员成功\",\"data\":" + ToJson(dt) + ",\"count\": " + sumtotal + "}");
        }
        
        [HttpPost]
        public HttpResponseMessage Postadd([FromBody]Tiku param)
        {
            string back = string.Empty;
            try
            {
                // These values are positional, and their order must match the parameters of the
                // insertTiku_one statement.
                List<Object> insertParam = new List<object>();
                Dictionary<string, List<Object>> dic = new Dictionary<string, List<Object>>();
                
                insertParam.Add(param.TRY_SUBJECT);
                insertParam.Add(param.TRY_KEY);
                insertParam.Add(param.a);
                insertParam.Add(param.b);
                insertParam.Add(param.c);
                insertParam.Add(param.d);
                // A null or empty class, image, voice or video value is sent as "", so the
                // statement never receives a null for these four fields.
                if (param.CLASS == null || param.CLASS == "")
                {
                    insertParam.Add("");
                }
                else
                {
                    insertParam.Add(param.CLASS);
                }
                if (param.img == null || param.img == "")
                {
                    insertParam.Add("");
                }
                else
                {
                    insertParam.Add(param.img);
                }
                if (param.voice == null || param.voice == "")
                {
                    insertParam.Add("");
                }
                else
                {
                    insertParam.Add(param.voice);
                }
                if (param.video == null || param.video == "")
                {
                    insertParam.Add("");
                }
                else
                {
                    insertParam.Add(param.video);
                }
                insertParam.Add(param.SortID);
                insertParam.Add("");//jiexi
                // The creation time comes from DateTime.Now.ToString(), whose format follows the
                // server's current culture.
                insertParam.Add(DateTime.Now.ToString());
                insertParam.Add(param.display);
                insertParam.Add(param.qustType);
                insertParam.Add(param.Sequence);
                dic.Add("insertTiku_one", insertParam);
                // InsertGetIdentity is expected to return the new row's identity. A result that
                // converts to 0 or less, including null (Convert.ToInt32(null) is 0), is treated
                // as failure.
                object code = MyBll.InsertGetIdentity(dic);
                // 获取最后标示符再说
                string insertUserRoleID = code.ToString();
                if (Convert.ToInt32(code) > 0)
                {
                    // 需要先保存单个的之后，在获取id 之后，在获取要绑定的班级id，存储到中间表里
                    string[] paraSortID= param.SortID.Split(new char[] { ',' });
                    // The link rebuild gets the split SortID pieces. Blank or non-numeric pieces,
                    // such as the empty piece after a trailing comma, are skipped inside
                    // batchInsertKemuoneTiku. A null SortID throws in Split, and the catch answers
                    // with code 1.
                    batchInsertKemuoneTiku(paraSortID, insertUserRoleID);

                    back = "{\"code\":0,\"msg\":\"添加题库信息成功！！\"}";
                }
                else
                {
                    back = "{\"code\":1,\"msg\":\"添加题库信息错误！！\"}";
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the link rebuild, yields code 1 and writes the
                // full exception text to the log.
                back = "{\"code\":1,\"msg\":\"添加题库信息错误！！\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuApiController/Postadd([FromBody]AdminUser param)方法," + ex.ToString());
            }
            return GetJSONMessage(back);
        }

        /// <summary>
        /// Replaces the category links for one question. It deletes the old link rows, then sends
        /// one multi-row insert with a (classID, tikuID) pair for each numeric entry. For example,
        /// ["5","x","9"] with TikuID "40" gives "(5,40),(9,40)". When no entry parses, the old
        /// links are still removed and none are added. A TikuID that fails to parse leaves tikuID
        /// at 0.
        /// </summary>
        public void batchInsertKemuoneTiku(string[] classlist,string TikuID)
        {

            // 先做一遍删除，再做一遍insert
            deleteTikuClassOrTiku(TikuID);
            string insertString = string.Empty;
            long tikuID;
            long.TryParse(TikuID, out tikuID);
            for(int i=0;i<classlist.Length;i++)
            {
                long classID;
                // Only values that parse as long reach the SQL text, so the VALUES list holds
                // nothing but numbers, commas and parentheses.
                if (!long.TryParse(classlist[i], out classID))
                {
                    continue;
                }
                if(insertString == string.Empty)
                {
                    // Builds "(class,tiku)" tuples. For example, classes 3 and 8 for question 12
                    // give "(3,12),(8,12)".
                    insertString = insertString + "("+classID+ "," + tikuID + ")";
                }
                else
                {
                    insertString = insertString + ",(" + classID + "," + tikuID + ")";
                }
            }
            // 没有可用的分类ID时不插入
            if (insertString == string.Empty)
            {
                return;
            }
            List<Object> insertParam = new List<object>();
            Dictionary<string, List<Object>> dic = new Dictionary<string, List<Object>>();
            // The whole VALUES clause is passed as a single list entry to the
            // insertTikuClassOrTiku statement.
            insertParam.Add("VALUES "+ insertString);
            dic.Add("insertTikuClassOrTiku", insertParam);
            MyBll.InsUpdDelDataTableToParam(dic);

        }

        /// <summary>
        /// Removes all link rows for one question through the deleteTikuClassOrTiku statement. It
        /// runs before links are rebuilt and after a single question delete.
        /// </summary>
        public void deleteTikuClassOrTiku(string TikuID)
        {
            List<Object> insertParam = new List<object>();
            Dictionary<string, List<Object>> dic = new Dictionary<string, List<Object>>();
            insertParam.Add(TikuID);
            dic.Add("deleteTikuClassOrTiku", insertParam);
            MyBll.InsUpdDelDataTableToParam(dic);
        }

        /// <summary>
        /// Takes a comma-separated ID list, as built by ToIdList, and removes the link rows for all
        /// of those questions in one call.
        /// </summary>
        public void batchdeleteTikuClassOrTiku(string TikuIDs)
        {
            List<Object> insertParam = new List<object>();
            Dictionary<string, List<Object>> dic = new Dictionary<string, List<Object>>();
            insertParam.Add(TikuIDs);
            dic.Add("batchdeleteTikuClassOrTiku", insertParam);
            MyBll.InsUpdDelDataTableToParam(dic);
        }

        [HttpPost]
        public HttpResponseMessage PostEdit([FromBody]Tiku param)
        {
            string back = string.Empty;
            try
            {
                List<Object> insertParam = new List<object>();
                Dictionary<string, List<Object>> dic = new Dictionary<string, List<Object>>();
                // The update list starts with ID. Unlike the insert list, it has no blank entry
                // and no timestamp, so its order must follow updataTiku_one, not insertTiku_one.
                insertParam.Add(param.ID);
                insertParam.Add(param.TRY_SUBJECT);
                insertParam.Add(param.TRY_KEY);
                insertParam.Add(param.a);
                insertParam.Add(param.b);
                insertParam.Add(param.c);
                insertParam.Add(param.d);
                if (param.CLASS == null || param.CLASS == "")
                {
                    insertParam.Add("");
                }
                else
                {
                    insertParam.Add(param.CLASS);
                }
                if (param.img == null || param.img == "")
                {
                    insertParam.Add("");
                }
                else
                {
                    insertParam.Add(param.img);
                }
                if (param.voice == null || param.voice == "")
                {
                    insertParam.Add("");
                }
                else
                {
                    insertParam.Add(param.voice);
                }
                if (param.video == null || param.video == "")
                {
                    insertParam.Add("");
                }
                else
                {
                    insertParam.Add(param.video);
                }
                insertParam.Add(param.SortID);
                insertParam.Add(param.display);
                insertParam.Add(param.qustType);
                insertParam.Add(param.Sequence);

                dic.Add("updataTiku_one", insertParam);
                
                // The result is treated as an affected-row count. A count of 0 means no question
                // matched the ID, and the links are left as they were.
                int code = MyBll.InsUpdDelDataTableToParam(dic);
                
                

                if (code > 0)
                {
                    // 需要先保存单个的之后，在获取id 之后，在获取要绑定的班级id，存储到中间表里
                    string[] paraSortID = param.SortID.Split(new char[] { ',' });
                    // Links are rebuilt for param.ID as sent. batchInsertKemuoneTiku deletes the
                    // old links first, so an edit replaces the category set instead of adding to
                    // it.
                    batchInsertKemuoneTiku(paraSortID, param.ID);

                    back = "{\"code\":0,\"msg\":\"修改题库成功！！\"}";
                }
                else
                {
                    back = "{\"code\":1,\"msg\":\"修改题库错误！！\"}";
                }

            }
            catch (Exception ex)
            {
                back = "{\"code\":1,\"msg\":\"修改题库错误！！\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuApiController/PostEdit([FromBody]AdminUser param)方法," + ex.ToString());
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
                // The ID comes from the "id" URL parameter through GetUrlParams, not from the
                // bound id argument.
                string param = res["id"].ToString();

                insertParam.Add(param);

                dic.Add("deleteTiku_one", insertParam);

                int code = MyBll.InsUpdDelDataTableToParam(dic);

                // Link rows are removed only after the question delete reports at least one
                // affected row.
                if (code > 0)
                {
                    // 删除表
                    deleteTikuClassOrTiku(param);
                    
                    back = "{\"code\":0,\"msg\":\"删除信息成功！！\"}";
                }
                else
                {
                    back = "{\"code\":1,\"msg\":\"删除信息错误！！\"}";
                }

            }
            catch (Exception ex)
            {
                back = "{\"code\":1,\"msg\":\"删除信息错误！！\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuApiController/Delete(int id)方法," + ex.ToString());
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
                // The last character of idsStr is dropped as a trailing separator, and ToIdList
                // then keeps only the numeric parts. For example, "4,7,abc,9," becomes "4,7,9". An
                // empty idsStr throws in Substring and ends in the catch with code 1.
                string param = ToIdList(idsStr.Substring(0, idsStr.Length - 1).ToString());

                insertParam.Add(param);

                dic.Add("batchdeleteTiku_one", insertParam);

                int code = MyBll.InsUpdDelDataTableToParam(dic);

                // The same filtered list drives the link delete, so links are removed for exactly
                // the IDs sent to the question delete.
                if (code > 0)
                {
                    // 删除表
                    batchdeleteTikuClassOrTiku(param);

                    back = "{\"code\":0,\"msg\":\"删除信息成功！！\"}";
                }
                else
                {
                    back = "{\"code\":1,\"msg\":\"删除信息错误！！\"}";
                }

            }
            catch (Exception ex)
            {
                back = "{\"code\":1,\"msg\":\"删除信息错误！！\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuApiController/Delete(int id)方法," + ex.ToString());
            }
            return GetJSONMessage(back);
        }

        /// <summary>
        /// Splits on commas, trims each piece and keeps only pieces that parse as long, rewritten
        /// in canonical form, so " 007" becomes "7". Input with no numeric pieces returns "".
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
