/*
 * Handles member sign-in: the GET action shows the form, and the POST action checks a one-time
 * captcha held in session, then looks up an unexpired member by user name and encrypted password.
 * On a match it writes a login log row through the same BaseService, fills several session keys
 * and redirects to the home page. Any failed check re-renders the form with no message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Mvc;
using Angel.DAL;
using Angel.Models;
using Angel.Common;

namespace MiroRio.Controllers
{
    public class AccountController : Controller
    {
        public ActionResult Login()
        {
            return View();
        }
        [HttpPost]
        public ActionResult Login(string userName, string password, string validateCode)
        {
            string sqlWhere = string.Empty;
            var MyBll = new BaseService();
            DataTable myDT = new DataTable();
            Angel.Models.MemberUserLoginLog LogModel = new Angel.Models.MemberUserLoginLog();
            // Read before the session entry is cleared below, so the comparison at the captcha
            // check still has the stored value.
            var valCode = Session["checkcode"];
            if (Session["checkcode"] == null)
            {
                return View();
            }
            //验证码只用一次
            Session["checkcode"] = null;
            if (validateCode == "" || validateCode == null)
            {
                return View();
            }
            // The compare ignores case, so a typed code matches the stored code regardless of
            // letter case.
            if (string.Compare(valCode.ToString(), validateCode.ToUpper(), true) != 0)
            {
                return View();
            }
            else
            {
                //检查用户名，密码是否一致
                string loginName = (userName ?? string.Empty).Trim().Replace("'", "''");
                string passWord = DESEncrypt.Base64Encode(DESEncrypt.EncryptText((password ?? string.Empty).Trim()));
                // The datediff test requires Expiration to fall on a later day than today:
                // expiring tomorrow gives 1 and passes, while expiring today gives 0 and is
                // rejected.
                sqlWhere = " AExam_MemberUser where UserName='" + loginName + "' and PassWord='" + passWord + "' and datediff(day,getdate(),Expiration)>0 ";
                myDT = MyBll.GetDataTableToIDWhere("selectLoginMember", sqlWhere);
                if (myDT != null && myDT.Rows.Count > 0)
                {
                    LogModel.UserID = (int)myDT.Rows[0]["ID"];
                    LogModel.UserName = myDT.Rows[0]["UserName"].ToString();
                    LogModel.KeMuId = Convert.ToInt32(myDT.Rows[0]["Subject"].ToString());
                    // Subject 1 maps to 科目一, and every other value, such as 4 or 2, maps to 科目四.
                    if (LogModel.KeMuId == 1)
                    {
                        LogModel.KeMuName = "科目一";
                    }
                    else
                    {
                        LogModel.KeMuName = "科目四";
                    }
                    LogModel.IsSucceed = "登录成功！";
                    //写入登录日志
                    AddMemberUserLog(LogModel, MyBll);
                    Session["uid"] = myDT.Rows[0]["ID"];
                    Session["idcard"] = myDT.Rows[0]["IdCard"];
                    Session["subject"] = myDT.Rows[0]["Subject"];
                    Session["carmodel"] = myDT.Rows[0]["CarModel"];
                    // Stores the raw argument, not the trimmed and quote-doubled loginName.
                    Session["uname"] = userName;
                    return Redirect("/Home/Index");
                }
                return View();
            }
        }

        /// <summary>
        /// Values are passed by position under the "insertMemberUserLog" key, so their order is the
        /// order that command receives them in. Both timestamp slots get the current time as a
        /// string.
        /// </summary>
        public void AddMemberUserLog(Angel.Models.MemberUserLoginLog param, BaseService MyBll)
        {
            List<object> commandParameters = new List<object>();
            Dictionary<string, List<object>> SqlList = new Dictionary<string, List<object>>();
            var userIP = UtilFunction.GetIPAddress();
            commandParameters.Add(param.UserID);
            commandParameters.Add(param.UserName);
            commandParameters.Add(param.KeMuId);
            commandParameters.Add(param.KeMuName);
            commandParameters.Add(userIP);
            commandParameters.Add(param.IsSucceed);
            commandParameters.Add(DateTime.Now.ToString());
            commandParameters.Add(DateTime.Now.ToString());
            SqlList.Add("insertMemberUserLog", commandParameters);
            MyBll.InsUpdDelDataTableToParam(SqlList);
        }

    }
}
