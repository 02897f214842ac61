/*
 * Manages simulation-exam questions and the link rows that tie each question to its categories.
 * list pages and filters questions with exclusion paging. Postadd and PostEdit send positional
 * parameter lists whose order must match the statements keyed insertTikuFour and updataTikuFour.
 * After that row changes, they rebuild the question's links from its comma-separated SortID. The
 * delete actions clear a question's links only after removing the question row.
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
    /// 仿真考试试题管理接口控制器
    /// </summary>
    public class ATikuksApiController : BaseApiController
    {
        // GET api/<controller>
        public IEnumerable<string> Get(int id)
        {
            return new string[] { "value1", "value2" };
        }
        /// <summary>
        /// 仿真考试获取题库信息列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage list()
        {
            // A missing page or limit key, or non-numeric text, throws out of the action; the
            // Convert.ToInt32 round-trip lets only integer text into the SQL.
            Dictionary<string, object> keyValuePairs = this.GetUrlParams();
            string page = Convert.ToInt32(keyValuePairs["page"]).ToString();//页码
            string limit = Convert.ToInt32(keyValuePairs["limit"]).ToString();
            // Both filters have single quotes doubled by SqlEscape; an empty value skips that
            // filter.
            string sortName = SqlEscape(this.GetisParamvalue("sortName"));
            string show = SqlEscape(this.GetisParamvalue("show"));
            string sqlBuilder = " ";
            string sqlCount = " AExam_Tikuks where 1=1 ";
            //大类不为空
            if (sortName != "")
            {
                sqlBuilder += " and TRY_SUBJECT like'%" + sortName + "%'";
                sqlCount += " and TRY_SUBJECT like'%" + sortName + "%'";
            }
            //状态不为空
            if (show != "")
            {
                // The show text is matched against all four option columns a to d, so a question
                // qualifies if any option contains it.
                sqlBuilder += " and (a like'%" + show + "%' or b like'%" + show + "%' or c like'%" + show + "%'or d like'%" + show + "%') ";
                sqlCount += " and (a like'%" + show + "%' or b like'%" + show + "%' or c like'%" + show + "%'or d like'%" + show + "%') ";
            }
            
            // The inner TOP skips the (page-1)*limit newest filtered IDs and the outer TOP takes
            // the next limit. Page 2, limit 15 skips 15 and returns rows 16 to 30, newest first.
            string sql = " (select top " + limit + " * from AExam_Tikuks where ID not in (select top ((" + page + "-1)*" + limit + ") ID from AExam_Tikuks where 1=1 " + sqlBuilder + " order by ID desc) " + sqlBuilder + " order by ID desc) as b order by ID desc";

            DataTable dt = MyBll.GetDataTableToIDWhere("selectTikuFour", sql);

            // The count tail carries the same filters, and the total is read from column total of
            // the first row.
            string count = MyBll.GetDataTableToIDWhere("selectcountTikuFour", sqlCount).Rows[0]["total"].ToString();
            return this.GetJSONMessage("{\"code\":0,\"msg\": \"查询会员成功\",\"data\":" + ToJson(dt) + ",\"count\": " + count + "}");
        }
        /// <summary>
        /// 添加仿真考试题库信息
        /// </summary>
        /// <param name="param">题库数据</param>
        /// <returns></returns>
        [HttpPost]
        public HttpResponseMessage Postadd([FromBody]Tiku param)
        {
            string msg = string.Empty;
            try
            {
                
                List<Object> paralistsys = new List<object>();
                Dictionary<string, List<Object>> hashSetsys = new Dictionary<string, List<object>>();
                // Values are positional. Subject, key, options a to d, an empty string, img,
                // voice, video, SortID, another empty string, creation time, display, qustType and
                // Sequence make 16 entries. Their order must match insertTikuFour.
                paralistsys.Add(param.TRY_SUBJECT);
                paralistsys.Add(param.TRY_KEY);
                paralistsys.Add(param.a);
                paralistsys.Add(param.b);
                paralistsys.Add(param.c);
                paralistsys.Add(param.d);
                paralistsys.Add("");
                //判断图片是否为空
                if (param.img == null||param.img=="")
                {
                    // Null and empty media fields are both stored as an empty string, so null
                    // never reaches these three columns from here.
                    paralistsys.Add("");
                }
                else
                {
                    paralistsys.Add(param.img);
                }
                //判断语音是否为空
                if (param.voice == null || param.voice == "")
                {
                    paralistsys.Add("");
                }
                else
                {
                    paralistsys.Add(param.voice);
                }
                //判断视频是否为空
                if (param.video == null || param.video == "")
                {
                    paralistsys.Add("");
                }
                else
                {
                    paralistsys.Add(param.video);
                }
                paralistsys.Add(param.SortID);
                paralistsys.Add("");
                // Creation time is DateTime.Now formatted by ToString with the server's current
                // culture.
                paralistsys.Add(DateTime.Now.ToString());
                paralistsys.Add(param.display);
                paralistsys.Add(param.qustType);
                paralistsys.Add(param.Sequence);
                hashSetsys.Add("insertTikuFour", paralistsys);
                // The new row's identity comes back as an object. Its text becomes the question ID
                // used for the links, and a value of 0 or less counts as failure.
                object execline = MyBll.InsertGetIdentity(hashSetsys);
                string id = execline.ToString();
                if (Convert.ToInt32( execline) > 0)
                {
                    // This runs after the question row is written, so an exception here, such as a
                    // null SortID, returns code 1 while the question stays saved. SortID "3,7"
                    // links the question to categories 3 and 7.
                    string[] classlist = param.SortID.Split(',');
                    batchInsertKemuoneTikuks(classlist, id);
                    msg = "{\"code\":0,\"msg\":\"添加题库信息成功！！\"}";
                }
                else
                {
                    msg = "{\"code\":1,\"msg\":\"添加题库信息错误！！\"}";
                }
            }
            catch (Exception ex)
            {
                msg = "{\"code\":1,\"msg\":\"添加题库信息错误！！\"}";
                Angel.Common.FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuksApiController/Postadd([FromBody]AdminUser param)方法," + ex.ToString());
            }
            return this.GetJSONMessage(msg);
        }
        /// <summary>
        /// 修改仿真题库
        /// </summary>
        /// <param name="param">题库数据</param>
        /// <returns></returns>
        [HttpPost]
        public HttpResponseMessage PostEdit([FromBody]Tiku param)
        {
            string msg = string.Empty;
            try
            {
               
                List<Object> paralistsys = new List<object>();
                Dictionary<string, List<Object>> hashSetsys = new Dictionary<string, List<object>>();
                // The update list starts with ID and omits the two empty placeholders and the
                // timestamp that the insert sends: 14 entries, in the order updataTikuFour
                // expects.
                paralistsys.Add(param.ID);
                paralistsys.Add(param.TRY_SUBJECT);
                paralistsys.Add(param.TRY_KEY);
                paralistsys.Add(param.a);
                paralistsys.Add(param.b);
                paralistsys.Add(param.c);
                paralistsys.Add(param.d);
                //判断图片是否为空
                if (param.img == null || param.img == "")
                {
                    paralistsys.Add("");
                }
                else
                {
                    paralistsys.Add(param.img);
                }
                //判断语音是否为空
                if (param.voice == null || param.voice == "")
                {
                    paralistsys.Add("");
                }
                else
                {
                    paralistsys.Add(param.voice);
                }
                //判断视频是否为空
                if (param.video == null || param.video == "")
                {
                    paralistsys.Add("");
                }
                else
                {
                    paralistsys.Add(param.video);
                }
                paralistsys.Add(param.SortID);
                paralistsys.Add(param.display);
                paralistsys.Add(param.qustType);
                paralistsys.Add(param.Sequence);
                hashSetsys.Add("updataTikuFour", paralistsys);
                int execline = MyBll.InsUpdDelDataTableToParam(hashSetsys);
                if (execline > 0)
                {
                    // The links are rebuilt from the submitted SortID, so the old set is replaced,
                    // not extended.
                    string[] classlist = param.SortID.Split(',');
                    batchInsertKemuoneTikuks(classlist, param.ID);
                    msg = "{\"code\":0,\"msg\":\"修改题库成功！！\"}";
                }
                else
                {
                    msg = "{\"code\":1,\"msg\":\"修改题库错误！！\"}";
                }
            }
            catch (Exception ex)
            {
                msg = "{\"code\":1,\"msg\":\"修改题库错误！！\"}";
                Angel.Common.FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuksApiController/PostEdit([FromBody]AdminUser param)方法," + ex.ToString());
            }
            return this.GetJSONMessage(msg);
        }
        /// <summary>
        /// 删除题库信息
        /// </summary>
        /// <param name="id">题库ID</param>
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
                hashSetsys.Add("deleteTikuFour", paralistsys);
                int execline = MyBll.InsUpdDelDataTableToParam(hashSetsys);
                if (execline > 0)
                {
                    // Links are cleared only when the question delete touched a row, so an unknown
                    // ID leaves the link table as it was.
                    deleteTikuClassOrTikuks(deleteid);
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
                Angel.Common.FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuksApiController/Delete(int id)方法," + ex.ToString());
            }
            return this.GetJSONMessage(msg);
        }

        /// <summary>
        /// 批量删除题库信息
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

                // The trailing separator is dropped, so "4,9," becomes "4,9". Empty input makes
                // Substring throw, which the catch reports as code 1.
                string ids = idsStr.Substring(0, idsStr.Length - 1).ToString();
                paralistsys.Add(ids);
                hashSetsys.Add("batchdeleteTikuFour", paralistsys);
                int execline = MyBll.InsUpdDelDataTableToParam(hashSetsys);
                if (execline > 0)
                {
                    // The same trimmed list then removes the links of all those questions.
                    batchdeleteTikuClassOrTikuks(ids);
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
                Angel.Common.FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ATikuksApiController/Delete(int id)方法," + ex.ToString());
            }
            return this.GetJSONMessage(msg);
        }
        // PUT api/<controller>/5
        public void Put(int id, [FromBody]string value)
        {
        }
        /// <summary>
        /// 批量插入kemuone或kemutwo分类与题库数据
        /// </summary>
        /// <param name="classlist">分类集合</param>
        /// <param name="TikuID">题库id</param>
        public void batchInsertKemuoneTikuks(string[] classlist, string TikuID)
        {
            // Both IDs pass through Convert.ToInt64, so only integer text is concatenated into the
            // VALUES list. A non-numeric entry throws FormatException.
            string tikuIdValue = Convert.ToInt64(TikuID).ToString();
            string values = string.Empty;
            // Pairs are built in (category, question) order: classlist ["3","7"] with TikuID "42"
            // gives "(3,42),(7,42)". A trailing comma, as in "3,7,", leaves an empty element that
            // makes Convert.ToInt64 throw.
            for (int i = 0; i < classlist.Length; i++)
            {
                string classIdValue = Convert.ToInt64(classlist[i]).ToString();
                if (i == 0)
                {
                    values += "(" + classIdValue + "," + tikuIdValue + ")";
                }
                else
                {
                    values += ",(" + classIdValue + "," + tikuIdValue + ")";
                }
            }
            // 分类ID都转换成功后再删除旧的关联
            deleteTikuClassOrTikuks(TikuID);
            List<Object> paralistsys = new List<object>();
            Dictionary<string, List<Object>> hashSetsys = new Dictionary<string, List<object>>();
            // The whole VALUES clause goes as one parameter under insertTikuClassOrTikuks, so
            // every link of the question is inserted in a single call.
            paralistsys.Add("VALUES " + values);
            hashSetsys.Add("insertTikuClassOrTikuks", paralistsys);
            MyBll.InsUpdDelDataTableToParam(hashSetsys);
        }
        /// <summary>
        /// 根据题库ID删除分类与题库数据
        /// </summary>
        /// <param name="TikuID"></param>
        public void deleteTikuClassOrTikuks(string TikuID) {
            List<Object> paralistsys = new List<object>();
            Dictionary<string, List<Object>> hashSetsys = new Dictionary<string, List<object>>();
            // Removes the link rows of one question ID; the edit path reaches it through
            // batchInsertKemuoneTikuks, and the single delete calls it directly.
            paralistsys.Add(TikuID);
            hashSetsys.Add("deleteTikuClassOrTikuks", paralistsys);
            MyBll.InsUpdDelDataTableToParam(hashSetsys);
        }
        /// <summary>
        /// 批量根据题库id删除分类与题库数据
        /// </summary>
        /// <param name="TikuIDs"></param>
        public void batchdeleteTikuClassOrTikuks(string TikuIDs)
        {
            List<Object> paralistsys = new List<object>();
            Dictionary<string, List<Object>> hashSetsys = new Dictionary<string, List<object>>();
            // TikuIDs is the comma-separated list, sent unchanged as one parameter.
            paralistsys.Add(TikuIDs);
            hashSetsys.Add("batchdeleteTikuClassOrTikuks", paralistsys);
            MyBll.InsUpdDelDataTableToParam(hashSetsys);
        }
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlEscape(string value)
        {
            // Null passes through; otherwise each ' becomes '', so it's turns into it''s and stays
            // inside a SQL string literal.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
