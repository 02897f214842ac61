/*
 * Serves the admin endpoints for member accounts and their login log. It offers paged and filtered
 * lists, add, edit, single and batch delete, plus a question-category tree and per-member category
 * grants. Each action reads request values, then builds either a SQL text fragment or an ordered
 * value list keyed by a statement name, and hands it to MyBll. The outcome is wrapped in a
 * hand-built JSON string where code 0 means success and 1 means failure. Write actions catch
 * exceptions, log them through FileLog and answer code 1, while list actions let exceptions
 * escape. listclasstree emits TikuTree nodes, and Postaddrole reads the same shape back to store
 * grants.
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
    /// Admin API over the AExam_MemberUser and AExam_MemberUser_loginlog tables and the two
    /// category tables used for grants.
    /// </summary>
    public class AMemberApiController : BaseApiController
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
            // Parsing and re-printing turns page and limit into plain decimal integers before they
            // are spliced into SQL, so "03" becomes "3". A missing key or non-numeric text throws,
            // and this action has no catch.
            string page = int.Parse(paramMap["page"].ToString()).ToString();
            string limit = int.Parse(paramMap["limit"].ToString()).ToString();
            // SqlText doubles single quotes because the value is placed inside a quoted LIKE
            // literal below. An empty string means the filter is not applied.
            string userName = SqlText(GetisParamvalue("userName"));
            string sex = SqlText(GetisParamvalue("sex"));
            // sWhere holds only " and ..." clauses that are appended after "where 1=1" or an ID
            // condition. sWhereCount starts with the table name and its own 1=1 base, and feeds
            // the count statement.
            string sWhere = " ";
            string sWhereCount = " AExam_MemberUser where 1=1 ";
            
            #region "绑定条件查询"
            if (userName != "")
            {
                sWhere = sWhere + " and UserName like'%" + userName + "%'";
                sWhereCount = sWhereCount + " and UserName like'%" + userName + "%'";
            }
            if (sex != "")
            {
                sWhere = sWhere + " and Sex like'%" + sex + "%'";
                sWhereCount = sWhereCount + " and Sex like'%" + sex + "%'";
            }
            #endregion

            // Paging works by skipping IDs. The inner select takes the first (page-1)*limit IDs in
            // descending ID order under the same filter, and the outer select takes the next limit
            // rows not among them. For example, page 3 with limit 10 skips the top 20 IDs and
            // returns IDs 21 to 30 of the filtered order. Page 1 gives "top ((1-1)*10)", so
            // nothing is skipped. The text ends as a derived table aliased b for the
            // selectMemberUser statement.
            string sWhereIdIn = " (select top " + limit + " * from AExam_MemberUser where ID not in (select top ((" + page + "-1)*" + limit + ") ID from AExam_MemberUser where 1=1 " + sWhere + " order by ID desc) " + sWhere + " order by ID desc) as b order by ID desc";
            DataTable dt = MyBll.GetDataTableToIDWhere("selectMemberUser", sWhereIdIn);
            // The total ignores paging and is read from a column named total in the first row. An
            // empty result table would throw here.
            string strcount = MyBll.GetDataTableToIDWhere("selectMemberUsertotalCount", sWhereCount).Rows[0]["total"].ToString();
            // strcount is inserted as raw text, so the JSON carries it as a number. data is the
            // serialized DataTable page.
            return GetJSONMessage("{\"code\":0,\"msg\": \"查询会员成功\",\"data\":" + ToJson(dt) + ",\"count\": " + strcount + "}");
        }

        /// <summary>
        /// 题库树列表数据列表
        /// </summary>
        [HttpGet]
        public HttpResponseMessage listclasstree()
        {
            Dictionary<string, object> paramMap = GetUrlParams();
            // Only "1" picks the AExam_TikuClass tree; any other value, empty included, picks the
            // AExam_TikuksClass tree. A missing subject key throws before the try.
            string subject = paramMap["subject"].ToString();
            
            List<TikuTree> tlist = null;
            try
            {
                if (subject == "1") //科目1
                {
                    // "0" is the ParentID of root categories, so the whole visible tree is built
                    // from the top.
                    tlist = getTikuClassTreeList("0");
                }
                else//科目4题库管理
                {
                    tlist = getTikuKsClassTreeList("0");
                }
            }
            catch (Exception ex)
            {
                // A failure leaves tlist null. That turns the response code into 1 and serializes
                // null as data.
                tlist = null;
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/AMemberApiController/listclasstree方法," + ex.ToString());
            }
            return GetJSONMessage("{\"code\":" + (tlist == null ? 1 : 0) + ",\"msg\": \"查询题库分类\",\"data\":" + ToJson(tlist) + "}");
        }
        /// <summary>
        /// 添加会员
        /// </summary>
        [HttpPost]
        public HttpResponseMessage Postadd([FromBody]MemberUser param)
        {
            string jsonstr = string.Empty;
                try
                {
                    // All three times use the server clock formatted by DateTime.ToString under
                    // the current culture, and each is read separately.
                    param.AddTime = System.DateTime.Now.ToString();
                    param.UpdateTime = System.DateTime.Now.ToString();
                    param.LastIP = UtilFunction.GetIPAddress();
                    param.LastTime = System.DateTime.Now.ToString();

                    // Values are positional. These 17 entries must match the parameter order of
                    // the insertMemberUser statement, so adding or moving one shifts every later
                    // column.
                    List<Object> values = new List<object>();
                    Dictionary<string, List<object>> paramMap = new Dictionary<string, List<object>>();
                    values.Add(param.UserName);
                    // The password is stored as DES-encrypted text that is then Base64-encoded.
                    // PostEdit uses the same two steps, so both paths write the same form.
                    values.Add(DESEncrypt.Base64Encode(DESEncrypt.EncryptText(param.PassWord)));
                    values.Add(param.TrueName);
                    values.Add(param.Sex);
                    values.Add(param.Birthday);
                    values.Add(param.Email);
                    // The fixed texts "UserFace" and later "province" are stored in those slots
                    // instead of request values.
                    values.Add("UserFace");
                    values.Add(param.IdCard);
                    values.Add(param.Subject);
                    values.Add(param.CarModel);
                    values.Add("province");
                    values.Add(param.AddTime);
                    values.Add(param.UpdateTime);
                    values.Add(param.LastIP);
                    values.Add(param.LastTime);
                    values.Add(param.Expiration);
                    values.Add(param.Remarks);

                    paramMap.Add("insertMemberUser", values);

                    // ic is the affected-row count returned by MyBll. Any value above 0 counts as
                    // success.
                    int ic = MyBll.InsUpdDelDataTableToParam(paramMap);//执行添加
                    if (ic > 0)
                    {
                        jsonstr = "{\"code\":0,\"msg\":\"添加会员成功！！\"}";
                    }
                    else
                    {
                        jsonstr = "{\"code\":1,\"msg\":\"添加会员错误！！\"}";
                    }
                }
                catch (Exception ex)
                {
                    jsonstr = "{\"code\":1,\"msg\":\"添加会员错误！！\"}";
                    FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/AMemberApiController/Postadd([FromBody]AdminUser param)方法," + ex.ToString());
                }
            
            return GetJSONMessage(jsonstr);
        }
        /// <summary>
        /// 添加用户权限
        /// </summary>
        [HttpPost]
        public HttpResponseMessage Postaddrole([FromBody]MemberRole param)
        {
            string jsonstr = string.Empty;
            try
            {
                // userid and Subject are converted with ToString, so a null value throws and is
                // caught as code 1.
                string userid = param.userid.ToString();

                string classid = param.Subject.ToString();

                // Subject "1" maps to 1, and any other value maps to 2. That number is stored with
                // each grant row.
                int sid = 1;
                if (classid == "1")
                {
                    sid = 1;
                }
                else
                {
                    sid = 2;
                }
                //先删除当前的用户ID权限
                List<Object> values = new List<object>();
                Dictionary<string, List<object>> paramMap = new Dictionary<string, List<object>>();
                // All existing grants for this user are removed first, so the inserts below
                // replace the old set rather than add to it. This delete's result is not checked.
                values.Add(userid);
                paramMap.Add("batchdeleteMemberRole", values);
                MyBll.InsUpdDelDataTableToParam(paramMap);
                // The ManageId cookie value is recorded with each grant as the admin who made it.
                string adminID = UtilFunction.GetCookie("ManageId");

                // Only two levels are read: each top node and its direct children. Grandchildren
                // are not stored. Every insert is a separate call, so an exception partway keeps
                // the delete and earlier inserts and returns code 1.
                foreach (TikuTree node in param.data)
                {
                    Dictionary<string, List<object>> paramMap_fj = new Dictionary<string, List<object>>();
                    List<Object> values_fj = new List<object>();
                    values_fj.Add(userid);
                    values_fj.Add(node.id);
                    values_fj.Add(sid);
                    values_fj.Add(adminID);
                    values_fj.Add(DateTime.Now.ToString());
                    paramMap_fj.Add("insertMemberRole", values_fj);

                    // The insert count is ignored. Success is reported once the loop ends without
                    // an exception.
                    MyBll.InsUpdDelDataTableToParam(paramMap_fj);//执行添加
                    // A node built by getTikuClassTreeList without visible children has children
                    // left null, which this check skips.
                    if (node.children != null)
                    {
                        foreach (TikuTree child in node.children)
                        {
                            Dictionary<string, List<object>> paramMap_fj_z = new Dictionary<string, List<object>>();
                            List<Object> values_fj_z = new List<object>();

                            values_fj_z.Add(userid);
                            values_fj_z.Add(child.id);
                            values_fj_z.Add(sid);
                            values_fj_z.Add(adminID);
                            values_fj_z.Add(DateTime.Now.ToString());
                            paramMap_fj_z.Add("insertMemberRole", values_fj_z);

                            MyBll.InsUpdDelDataTableToParam(paramMap_fj_z);//执行添加
                        }
                    }
                }

                // This is reached even if some inserts affected no rows.
                jsonstr = "{\"code\":0,\"msg\":\"添加会员权限成功！！\"}";

            }
            catch (Exception ex)
            {
                jsonstr = "{\"code\":1,\"msg\":\"添加会员权限错误！！\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/AMemberApiController/Postaddrole([FromBody]MemberRole param)方法," + ex.ToString());
            }

            return GetJSONMessage(jsonstr);
        }

        /// <summary>
        /// 修改会员
        /// </summary>
        [HttpPost]
        public HttpResponseMessage PostEdit([FromBody]MemberUser param)
        {
            string jsonstr = string.Empty;
                try
                {
                    List<Object> values = new List<object>();
                    Dictionary<string, List<object>> paramMap = new Dictionary<string, List<object>>();
                    // Positional values for updataMemberUser begin with ID. UserName, AddTime,
                    // LastIP and LastTime are not part of an edit.
                    values.Add(param.ID);
                    // The password is always re-encrypted from the request, so every edit writes
                    // whatever PassWord the client sends.
                    values.Add(DESEncrypt.Base64Encode(DESEncrypt.EncryptText(param.PassWord)));
                    values.Add(param.TrueName);
                    values.Add(param.Sex);
                    values.Add(param.Birthday);
                    values.Add(param.Email);
                    values.Add(param.IdCard);
                    values.Add(param.Subject);
                    values.Add(param.CarModel);
                    // This slot takes the current time as the update time.
                    values.Add(System.DateTime.Now.ToString());
                    values.Add(param.Expiration);
                    values.Add(param.Remarks);

                    paramMap.Add("updataMemberUser", values);

                    int ic = MyBll.InsUpdDelDataTableToParam(paramMap);//执行修改
                    if (ic > 0)
                    {
                        jsonstr = "{\"code\":0,\"msg\":\"修改会员成功！！\"}";
                    }
                    else
                    {
                        jsonstr = "{\"code\":1,\"msg\":\"修改会员错误！！\"}";
                    }
                }
                catch (Exception ex)
                {
                    jsonstr = "{\"code\":1,\"msg\":\"修改会员错误！！\"}";
                    FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/AMemberApiController/PostEdit([FromBody]AdminUser param)方法," + ex.ToString());
                }
           
            return GetJSONMessage(jsonstr);
        }

        /// <summary>
        /// 删除用户信息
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
                // The row to delete comes from the "id" query value, not from the id method
                // parameter.
                string ids = paramMap["id"].ToString();

                values.Add(ids);
                paramMap_del.Add("deleteMemberUser", values);

                int j = MyBll.InsUpdDelDataTableToParam(paramMap_del);//执行删除
                if (j > 0)
                {
                    jsonstr = "{\"code\":0,\"msg\":\"删除会员成功！！\"}";
                }
                else
                {
                    jsonstr = "{\"code\":1,\"msg\":\"删除会员错误！！\"}";
                }
            }
            catch (Exception ex)
            {
                jsonstr = "{\"code\":1,\"msg\":\"删除会员错误！！\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/AMemberApiController/Delete(int id)方法," + ex.ToString());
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
                // The last character is dropped to remove a trailing separator, so "3,5,8,"
                // becomes "3,5,8". An empty string makes Substring throw and a null throws too;
                // both are caught as code 1.
                string ids = idsStr.Substring(0, idsStr.Length - 1).ToString();

                values.Add(ids);
                paramMap_del.Add("batchdeleteMemberUser", values);

                // Both delete actions treat any affected row as success. The batch statement gets
                // the whole ID text as one value.
                int j = MyBll.InsUpdDelDataTableToParam(paramMap_del);//执行删除
                if (j > 0)
                {
                    jsonstr = "{\"code\":0,\"msg\":\"删除会员成功！！\"}";
                }
                else
                {
                    jsonstr = "{\"code\":1,\"msg\":\"删除会员错误！！\"}";
                }
            }
            catch (Exception ex)
            {
                jsonstr = "{\"code\":1,\"msg\":\"删除会员错误！！\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/AMemberApiController/Delete(int id)方法," + ex.ToString());
            }

            return GetJSONMessage(jsonstr);
        }
        // PUT api/<controller>/5
        public void Put(int id, [FromBody]string value)
        {
        }
        //---------------------------会员日志--------------------------------
        /// <summary>
        /// 会员登录日志
        /// </summary>
        [HttpGet]
        public HttpResponseMessage Loglist()
        {
            Dictionary<string, object> paramMap = GetUrlParams();
            string page = int.Parse(paramMap["page"].ToString()).ToString();
            string limit = int.Parse(paramMap["limit"].ToString()).ToString();
            // The sortName query value filters on the log's UserName column.
            string sortName = SqlText(GetisParamvalue("sortName"));
            string sWhere = " ";
            string sWhereCount = " AExam_MemberUser_loginlog where 1=1 ";

            #region "绑定条件查询"
            if (sortName != "")
            {
                sWhere = sWhere + " and UserName like'%" + sortName + "%'";
                sWhereCount = sWhereCount + " and UserName like'%" + sortName + "%'";
            }
            #endregion

            // This uses the same skip-by-ID paging as list, applied to the login log. Page 2 with
            // limit 20 skips the newest 20 IDs and returns the next 20.
            string sWhereIdIn = " (select top " + limit + " * from AExam_MemberUser_loginlog where ID not in (select top ((" + page + "-1)*" + limit + ") ID from AExam_MemberUser_loginlog where 1=1 " + sWhere + " order by ID desc) " + sWhere + " order by ID desc) as b order by ID desc";
            DataTable dt = MyBll.GetDataTableToIDWhere("selectMemberUserLog", sWhereIdIn);
            // The total comes from the total column of the first row under the same filter,
            // without paging.
            string strcount = MyBll.GetDataTableToIDWhere("selectcountMemberUserLog", sWhereCount).Rows[0]["total"].ToString();
            return GetJSONMessage("{\"code\":0,\"msg\": \"查询会员登录日志成功\",\"data\":" + ToJson(dt) + ",\"count\": " + strcount + "}");
        }
        /// <summary>
        /// 删除用户登录信息
        /// </summary>
        [HttpGet]
        public HttpResponseMessage MemberLogdel(int id)
        {
            string jsonstr = string.Empty;
            try
            {
                Dictionary<string, object> paramMap = GetUrlParams();
                List<Object> values = new List<object>();
                Dictionary<string, List<object>> paramMap_del = new Dictionary<string, List<object>>();
                // The log row to delete is taken from the "id" query value; the method parameter
                // is not read.
                string ids = paramMap["id"].ToString();

                values.Add(ids);
                paramMap_del.Add("deleteMemberUserLog_one", values);

                int j = MyBll.InsUpdDelDataTableToParam(paramMap_del);//执行删除
                if (j > 0)
                {
                    jsonstr = "{\"code\":0,\"msg\":\"删除信息成功！！\"}";
                }
                else
                {
                    jsonstr = "{\"code\":1,\"msg\":\"删除信息错误！！\"}";
                }
            }
            catch (Exception ex)
            {
                jsonstr = "{\"code\":1,\"msg\":\"删除信息错误！！\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/AMemberApiController/MemberLogdel(int id)方法," + ex.ToString());
            }

            return GetJSONMessage(jsonstr);
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        [HttpGet]
        public HttpResponseMessage MemberLogbatchdel(string idsStr)
        {
            string jsonstr = string.Empty;
            try
            {
                List<Object> values = new List<object>();
                Dictionary<string, List<object>> paramMap_del = new Dictionary<string, List<object>>();
                // The trailing separator is removed here in the same way as batchDelete, with the
                // same exceptions on empty or null input.
                string ids = idsStr.Substring(0, idsStr.Length - 1).ToString();

                values.Add(ids);
                paramMap_del.Add("batchdeleteMemberUserLog", values);

                int j = MyBll.InsUpdDelDataTableToParam(paramMap_del);//执行删除
                if (j > 0)
                {
                    jsonstr = "{\"code\":0,\"msg\":\"删除信息成功！！\"}";
                }
                else
                {
                    jsonstr = "{\"code\":1,\"msg\":\"删除信息错误！！\"}";
                }
            }
            catch (Exception ex)
            {
                jsonstr = "{\"code\":1,\"msg\":\"删除信息错误！！\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/AMemberApiController/MemberLogbatchdel(int id)方法," + ex.ToString());
            }

            return GetJSONMessage(jsonstr);
        }

        //*****************************题库分类树形列表************************\\
        /// <summary>
        /// 题库树列表数据
        /// </summary>
        public List<TikuTree> getTikuClassTreeList(string ParentID)
        {

            // ParentID is spliced in as a bare number. Only rows with ViewFlag=1 are listed,
            // ordered by Sequence ascending.
            string sWheresql = " AExam_TikuClass WHERE 1=1 and ViewFlag=1 and ParentID=" + ParentID + " order by Sequence asc";//查询条件
            DataTable dt = MyBll.GetDataTableToIDWhere("selectTikuClass", sWheresql);
            List<TikuTree> listson = new List<TikuTree>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                TikuTree strson = new TikuTree();
                strson.id = dt.Rows[i]["ID"].ToString();//ID名称
                strson.title = dt.Rows[i]["SortName"].ToString();//分类名称
                //检查是否有子节点
                string sWheresql_son = " AExam_TikuClass WHERE 1=1 and ViewFlag=1 and ParentID=" + dt.Rows[i]["ID"].ToString() + " ";//查询条件
                // For each node, a count query on its visible children decides whether to recurse.
                // For example, a node with ID 5 and two visible children triggers a call with "5".
                // Each node costs one count query, plus one select when it has children.
                DataTable dt_son = MyBll.GetDataTableToIDWhere("selectcountTikuClass", sWheresql_son);
                // The count is read from the first column of the first row, because the count
                // statement returns a single value.
                if (dt_son != null && Convert.ToInt32(dt_son.Rows[0][0]) > 0)
                {
                    strson.children = getTikuClassTreeList(dt.Rows[i]["ID"].ToString());
                }
                // Nodes are added in Sequence order after their own subtree is complete.
                listson.Add(strson);
            }
            return listson;
        }


        /// <summary>
        /// 题库树列表数据（科目4）
        /// </summary>
        public List<TikuTree> getTikuKsClassTreeList(string ParentID)
        {

            string sWheresql = " AExam_TikuksClass WHERE 1=1 and ViewFlag=1 and ParentID=" + ParentID + " order by Sequence asc";//查询条件
            // This mirrors getTikuClassTreeList on the AExam_TikuksClass table, with its own
            // select and count statement names.
            DataTable dt = MyBll.GetDataTableToIDWhere("selectTikuFourClass", sWheresql);
            List<TikuTree> listson = new List<TikuTree>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                TikuTree strson = new TikuTree();
                strson.id = dt.Rows[i]["ID"].ToString();//ID名称
                strson.title = dt.Rows[i]["SortName"].ToString();//分类名称
                //检查是否有子节点
                string sWheresql_son = " AExam_TikuksClass WHERE 1=1 and ViewFlag=1 and ParentID=" + dt.Rows[i]["ID"].ToString() + " ";//查询条件
                // The same child-count check decides recursion, using selectcountTikuFourClass.
                DataTable dt_son = MyBll.GetDataTableToIDWhere("selectcountTikuFourClass", sWheresql_son);
                if (dt_son != null && Convert.ToInt32(dt_son.Rows[0][0]) > 0)
                {
                    strson.children = getTikuKsClassTreeList(dt.Rows[i]["ID"].ToString());
                }
                listson.Add(strson);
            }
            return listson;
        }

        private static string SqlText(string value)
        {
            // Each single quote is doubled, so O'Neil becomes O''Neil and stays inside the quoted
            // literal it is spliced into. Null passes through unchanged.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
