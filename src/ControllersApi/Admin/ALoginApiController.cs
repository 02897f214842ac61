/*
 * Handles admin sign-in. Post turns the submitted password into its stored form and looks up a
 * manager with that name and password. On a match it sets the ManageId and ManageName cookies plus
 * a forms-authentication ticket cookie; otherwise it expires that ticket cookie. Both outcomes are
 * recorded through AddManagerLog, and the reply is a JSON envelope with code 0 or 1. Get returns
 * the AExam_Admin rows as JSON.
 */
using Angel.Common;
using Angel.DAL;
using Angel.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Security;

namespace MiroRio.ControllersApi.Admin
{
    public class ALoginApiController : BaseApiController
    {
        // GET api/<controller>
        public IEnumerable<string> Get(int id)
        {
            return new string[] { "value1", "value2" };
        }
        // GET api/<controller>
        public HttpResponseMessage Get()
        {
            // Only the table name is passed as the fragment, so no filter applies.
            DataTable dt = MyBll.GetDataTableToIDWhere("selectManager", " AExam_Admin");

            return GetJSONMessage("{\"code\":0,\"data\":" + ToJson(dt) + "}");
        }

        // POST api/<controller>
        [HttpPost]
        public HttpResponseMessage Post([FromBody]AdminLogin adminuser)
        {

            string rsmsg = string.Empty;
            try
            {
                // Encrypts and then Base64-encodes the password, the same transform
                // AManagerApiController applies when saving one. The two must stay in step for
                // logins to match.
                string pwd = DESEncrypt.Base64Encode(DESEncrypt.EncryptText(adminuser.password));
                // Single quotes are doubled before the name goes into a quoted SQL literal, so a'b
                // becomes a''b. A null name becomes an empty string.
                string safeName = (adminuser.username ?? string.Empty).Replace("'", "''");
                string pname = " WHERE 1=1 and ManageName='" + safeName + "' and ManagePwd='" + pwd + "'";
                DataTable dt = MyBll.GetDataTableToIDWhere("selectLoginManager", pname);
                AdminLoginLog param = new AdminLoginLog();
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Unboxing with (int) needs ManageID to arrive as a 32-bit integer. Any other
                    // type throws, and the attempt ends in the catch as a failed login.
                    param.UserID = (int)dt.Rows[0]["ManageID"];
                    param.UserName = dt.Rows[0]["ManageName"].ToString();
                    param.RoleID = 1;
                    param.RoleName = "管理员";
                    param.IsSucceed = "登录成功！";
                    UtilFunction.WriteCookie("ManageId", param.UserID.ToString(), 14400);
                    UtilFunction.WriteCookie("ManageName", param.UserName, 14400);
                    // Creates a version 1 ticket, issued now, expiring in 30 minutes, not
                    // persistent and with no user data. The encrypted ticket goes out under the
                    // configured forms cookie name and path.
                    FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(1, param.UserName, DateTime.Now, DateTime.Now.AddMinutes(30), false, string.Empty);
                    string encryptTicket = FormsAuthentication.Encrypt(ticket);
                    HttpCookie cookie = new HttpCookie(FormsAuthentication.FormsCookieName, encryptTicket);
                    cookie.Path = FormsAuthentication.FormsCookiePath;
                    HttpContext.Current.Response.AppendCookie(cookie);
                    AddManagerLog(param);

                    // The name is JavaScript-string encoded because it sits inside a JSON string
                    // literal.
                    rsmsg = "{\"code\":0,\"msg\":\"" + "用户登录成功" + HttpUtility.JavaScriptStringEncode(adminuser.username) + "\"}";
                }
                else
                {
                    param.UserID = 0;
                    param.UserName = adminuser.username;
                    param.RoleID = 1;
                    param.RoleName = "管理员";
                    param.IsSucceed = "登录失败!";
                    AddManagerLog(param);

                    // Sending an already expired forms cookie makes the browser drop any earlier
                    // login ticket.
                    System.Web.HttpContext.Current.Response.AppendCookie(new System.Web.HttpCookie(FormsAuthentication.FormsCookieName) { Expires = DateTime.Now.AddDays(-10) });
                    rsmsg = "{\"code\":1,\"msg\":\"" + "用户登录错误！！" + "\"}";
                }
            }
            catch (Exception ex)
            {
                rsmsg = "{\"code\":1,\"msg\":\"" + "用户登录错误！！" + "\"}";
                FileLog.WriteLog("Error：调用MiroRio.ControllersApi.Admin/ALoginApiController/Post([FromBody]AdminLogin adminuser)方法," + ex.ToString());
            }
            return GetJSONMessage(rsmsg);

        }

        /// <summary>
        /// Values go to "insertManagerLog" by position: user id, name, role id, role name, IP,
        /// result text, then the current time twice. This order has to match the statement. A
        /// failed attempt carries UserID 0.
        /// </summary>
        public void AddManagerLog(AdminLoginLog param)
        {
            List<Object> list = new List<object>();
            Dictionary<string, List<object>> dic = new Dictionary<string, List<object>>();

            string ip = UtilFunction.GetIPAddress();

            list.Add(param.UserID);
            list.Add(param.UserName);
            list.Add(param.RoleID);
            list.Add(param.RoleName);
            list.Add(ip);
            list.Add(param.IsSucceed);
            list.Add(System.DateTime.Now.ToString());
            list.Add(System.DateTime.Now.ToString());
            dic.Add("insertManagerLog", list);
            MyBll.InsUpdDelDataTableToParam(dic);
        }


        // PUT api/<controller>/5
        public void Put(int id, [FromBody]string value)
        {
        }

        // DELETE api/<controller>/5
        public void Delete(int id)
        {
        }
    }
}
