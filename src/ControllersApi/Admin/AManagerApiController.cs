/*
 * Admin endpoints for the AExam_Admin table. list pages and filters managers, Postadd inserts one,
 * PostEdit updates a name and password, and Delete and batchDelete remove rows. Every write maps a
 * statement name to its positional values, passes that to MyBll.InsUpdDelDataTableToParam, and
 * treats a result above 0 as success. Replies use code 0 for success and 1 for failure, and caught
 * exceptions are written to FileLog.
 */
using Angel.Common;
using Angel.DAL;
using Angel.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace MiroRio.ControllersApi.Admin
{
    public class AManagerApiController : BaseApiController
    {
        // GET api/<controller>
        public IEnumerable<string> Get(int id)
        {
            return new string[] { "value1", "value2" };
        }
        /// <summary>
        /// 获取管理员集合
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage list()
        {
            Dictionary<string, object> Params = GetUrlParams();
            // Parsing and then reprinting page and limit lets only an optional sign and digits
            // reach the SQL. A missing key or a non-number throws, and nothing here catches it.
            string page = int.Parse(Params["page"].ToString()).ToString();
            string limit = int.Parse(Params["limit"].ToString()).ToString();
            // GetisParamvalue returns an empty string for an absent key, so Replace never sees
            // null. Quotes are doubled before the values enter the LIKE literals.
            string manageName = GetisParamvalue("manageName").Replace("'", "''");
            string lastIP = GetisParamvalue("lastIP").Replace("'", "''");
            string qstr = " ";
            // Each non-empty filter adds one AND condition. With both filters empty, qstr stays a
            // single space and matches every row.
            if (manageName != "") { qstr += " and ManageName like'%" + manageName + "%'"; }
            if (lastIP != "") { qstr += " and LastIP like'%" + lastIP + "%'"; }
            // Pages by exclusion. For page 3 and limit 10, the inner query picks the top (3-1)*10
            // = 20 matching ManageIDs in descending order, and the outer query takes the next 10
            // matching rows, highest IDs first. Page 1 gives top 0, so nothing is excluded. The
            // filters appear in both queries so that the excluded set and the page come from the
            // same rows.
            string pname = " (select top " + limit + " * from AExam_Admin where ManageID not in (select top ((" + page + "-1)*" + limit + ") ManageID from AExam_Admin where 1=1 " + qstr + " order by ManageID desc) " + qstr + " order by ManageID desc) as b order by ManageID desc";
            DataTable dt = MyBll.GetDataTableToIDWhere("selectManager", pname);
            // The count uses the same qstr, so the total matches the filtered list. The statement
            // must return at least one row with a total column.
            string count = MyBll.GetDataTableToIDWhere("selectcountManager", " AExam_Admin where 1=1 " + qstr).Rows[0]["total"].ToString();
            // count is spliced in unquoted, so the client receives it as a JSON number.
            return GetJSONMessage("{\"code\":0,\"msg\": \"查询用户成功\",\"data\":" + ToJson(dt) + ",\"count\": " + count + "}");
        }
        /// <summary>
        /// 添加管理员
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public HttpResponseMessage Postadd([FromBody]AdminUser param)
        {
            string rsmsg = string.Empty;
            try
            {
                // A mismatch returns before anything is written.
                if (param.ManagePwd != param.ReManagePwd)
                {
                    rsmsg = "{\"code\":1,\"msg\":\"" + "请输入重复密码一致！" + "\"}";
                    return GetJSONMessage(rsmsg);
                }

                // New managers start with ManageLevel "0,", with LastTime set to the current time
                // and LastIP taken from UtilFunction.GetIPAddress.
                param.ManageLevel = "0,";
                param.LastTime = System.DateTime.Now.ToString();
                param.LastIP = UtilFunction.GetIPAddress();

                List<Object> list = new List<object>();
                Dictionary<string, List<object>> dic = new Dictionary<string, List<object>>();
                // INSERT INTO AExam_Admin (ManageName, ManagePwd,  ManageLevel,LastTime,LastIP)  VALUES(:ManageName,:ManagePwd,:ManageLevel,:LastTime,:LastIP)
                list.Add(param.ManageName);
                // The password is stored encrypted and Base64-encoded, the form that the login
                // lookup in ALoginApiController compares against.
                list.Add(DESEncrypt.Base64Encode(DESEncrypt.EncryptText(param.ManagePwd)));
                list.Add(param.ManageLevel);
                list.Add(param.LastTime);
                list.Add(param.LastIP);
                dic.Add("insertManager", list);
                int rs = MyBll.InsUpdDelDataTableToParam(dic);

                if (rs > 0)
                {
                    rsmsg = "{\"code\":0,\"msg\":\"" + "添加管理员成功！！" + "\"}";
                }
                else
                {
                    rsmsg = "{\"code\":1,\"msg\":\"" + "添加管理员错误！！" + "\"}";
                }
            }
            catch (Exception ex)
            {
                rsmsg = "{\"code\":1,\"msg\":\"" + "添加管理员错误！！" + "\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/AUserApiController/Postadd([FromBody]AdminUser param)方法," + ex.ToString());
            }
            return GetJSONMessage(rsmsg);
        }
        /// <summary>
        /// 管理员修改
        /// </summary>
        /// <param name="param"></param>
        [HttpPost]
        public HttpResponseMessage PostEdit([FromBody]AdminUser param)
        {
            string rsmsg = string.Empty;
            try
            {

                List<Object> list = new List<object>();
                Dictionary<string, List<object>> dic = new Dictionary<string, List<object>>();

                // Values go to "updataManager" in the order ID, name, password. The password is
                // encrypted on every edit, so the request must carry it in plain form even when it
                // is unchanged.
                list.Add(param.ManageID);
                list.Add(param.ManageName);
                list.Add(DESEncrypt.Base64Encode(DESEncrypt.EncryptText(param.ManagePwd)));
                dic.Add("updataManager", list);
                int rs = MyBll.InsUpdDelDataTableToParam(dic);

                if (rs > 0)
                {
                    rsmsg = "{\"code\":0,\"msg\":\"" + "修改管理员成功！！" + "\"}";
                }
                else
                {
                    rsmsg = "{\"code\":1,\"msg\":\"" + "修改管理员错误！！" + "\"}";
                }
            }
            catch (Exception ex)
            {
                rsmsg = "{\"code\":1,\"msg\":\"" + "修改管理员错误！！" + "\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/AUserApiController/PostEdit([FromBody]AdminUser param)方法," + ex.ToString());
            }
            return GetJSONMessage(rsmsg);
        }

        /// <summary>
        /// 删除管理员
        /// </summary>
        /// <param name="id"></param>
        [HttpGet]
        public HttpResponseMessage Delete(int id)
        {
            string rsmsg = string.Empty;
            try
            {
                // The id comes from the query-string key "id", not from the bound parameter, so
                // callers must send ?id=. Without it the lookup throws, and the reply is a delete
                // error.
                Dictionary<string, object> Params = GetUrlParams();
                List<Object> list = new List<object>();
                Dictionary<string, List<object>> dic = new Dictionary<string, List<object>>();
                string ManageID = Params["id"].ToString();
                list.Add(ManageID);
                dic.Add("deleteManager", list);
                int rs = MyBll.InsUpdDelDataTableToParam(dic);

                if (rs > 0)
                {
                    rsmsg = "{\"code\":0,\"msg\":\"" + "删除管理员成功！！" + "\"}";
                }
                else
                {
                    rsmsg = "{\"code\":1,\"msg\":\"" + "删除管理员错误！！" + "\"}";
                }
            }
            catch (Exception ex)
            {
                rsmsg = "{\"code\":1,\"msg\":\"" + "删除管理员错误！！" + "\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/AUserApiController/Delete(int id)方法," + ex.ToString());
            }
            return GetJSONMessage(rsmsg);
        }

        /// <summary>
        /// 批量删除管理员
        /// </summary>
        /// <param name="idsStr"></param>
        [HttpGet]
        public HttpResponseMessage batchDelete(String idsStr)
        {
            string rsmsg = string.Empty;
            try
            {
                List<Object> list = new List<object>();
                Dictionary<string, List<object>> dic = new Dictionary<string, List<object>>();
                // The last character is dropped as a trailing separator, so "3,5,8," is sent as
                // the single value "3,5,8". An empty or null idsStr throws and is reported as a
                // delete error.
                string str = idsStr.Substring(0, idsStr.Length - 1).ToString();
                list.Add(str);
                dic.Add("batchdeleteManager", list);
                int rs = MyBll.InsUpdDelDataTableToParam(dic);

                if (rs > 0)
                {
                    rsmsg = "{\"code\":0,\"msg\":\"" + "删除管理员成功！！" + "\"}";
                }
                else
                {
                    rsmsg = "{\"code\":1,\"msg\":\"" + "删除管理员错误！！" + "\"}";
                }
            }
            catch (Exception ex)
            {
                rsmsg = "{\"code\":1,\"msg\":\"" + "删除管理员错误！！" + "\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/AUserApiController/Delete(int id)方法," + ex.ToString());
            }
            return GetJSONMessage(rsmsg);
        }
        // PUT api/<controller>/5
        public void Put(int id, [FromBody]string value)
        {
        }
    }
}
