/*
 * Checks the session before every action. If "uid" or "uname" is missing, or reading them throws,
 * it writes a script that sends the parent window to /Account/Login and ends the response. Derived
 * controllers then use the shared MyBll service. They also use the table-name helpers, which pick
 * one of two table sets from the session's "subject" value. The query and form readers return an
 * empty string for a missing key.
 */
using Angel.DAL;
using System;
using System.Web.Mvc;

namespace MiroRio.Controllers
{
    public class BaseController : Controller
    {
        /// <summary>
        /// Each controller instance gets its own service, which derived actions use to run their
        /// queries.
        /// </summary>
        public BaseService MyBll = new BaseService();

        protected override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // The base handler runs first, and the session check follows it.
            base.OnActionExecuting(filterContext);
            try
            {
                var uid = filterContext.HttpContext.Session["uid"];
                var uname = filterContext.HttpContext.Session["uname"];
                // Both keys are needed, so a session holding only one of them is treated as logged
                // out.
                if (uid == null || uname == null)
                {
                    // The script targets parent.window, so a page loaded inside a frame moves the
                    // whole window and not only the frame.
                    filterContext.HttpContext.Response.Write("<script>parent.window.location='/Account/Login';</script>");
                    // Ending the response here keeps the action from writing its own output after
                    // the redirect script.
                    filterContext.HttpContext.Response.End();
                }
            }
            catch (Exception)
            {
                filterContext.HttpContext.Response.Write("<script>parent.window.location='/Account/Login';</script>");
                filterContext.HttpContext.Response.End();
            }
        }

         /// <summary>
         /// Picks the question-class table for the session's subject. "1" gives AExam_TikuClass,
         /// any other value gives AExam_TikuksClass, and no subject gives an empty string. The
         /// comparison goes through ToString, so a stored int 1 and a string "1" both match. The
         /// three helpers below follow the same rule.
         /// </summary>
         public string getUserTikuClassTable()
        {
            //exam体系
            object looksubject = Session["subject"];
            string tikuclassT = string.Empty;
            if (looksubject != null)
            {
                if (looksubject.ToString() == "1")
                { tikuclassT = "AExam_TikuClass"; }
                else
                { tikuclassT = "AExam_TikuksClass"; }
            }
           return tikuclassT;
            
        }

          public string getUserTikuTable()
         {
             //exam体系
             object looksubject = Session["subject"];
             string tikutable = string.Empty;
             if (looksubject != null)
             {
                 if (looksubject.ToString() == "1")
                 { tikutable = "AExam_Tiku"; }
                 else
                 { tikutable = "AExam_Tikuks"; }
             }
             return tikutable;

         }

           public string getMemberbankTable()
         {
             //exam体系
             object looksubject = Session["subject"];
             string tikutable = string.Empty;
             if (looksubject != null)
             {
                 if (looksubject.ToString() == "1")
                 { tikutable = "AExam_Memberbank"; }
                 else
                 { tikutable = "AExam_Memberbanks"; }
             }
             return tikutable;

         }

          public string getUserTikuClassorTikuTable()
          {
              //exam体系
              object looksubject = Session["subject"];
              string tikutable = string.Empty;
              if (looksubject != null)
              {
                  if (looksubject.ToString() == "1")
                  { tikutable = "AExam_TikuClass_Tiku"; }
                  else
                  { tikutable = "AExam_TikuClass_Tikuks"; }
              }
              return tikutable;

          }
        
        /// <summary>
        /// Returns 1 when the subject is "1" or absent, and 4 for any other subject value.
        /// </summary>
        public int getSubjectlist()
        {
            //exam体系
            object looksubject = Session["subject"];
            if (looksubject != null)
            {
                if (looksubject.ToString() == "1")
                { return 1; }
                else
                { return 4; }
            }
            return 1;
        }

        

        /// <summary> 
        /// QueryString值 
        /// </summary> 
        /// <param name="pname">key</param> 
        /// <returns>value</returns> 
        public string GetisParamvalue(string pname)
        {
            string s = "";
            // A missing key yields "" instead of null, so callers can parse or compare the result
            // without a null check.
            if (Request.QueryString[pname] == null)
            {
                return s;
            }
            else
            {
                return Request.QueryString[pname].ToString();
            }
        }


        /// <summary> 
        /// Form值 
        /// </summary> 
        /// <param name="pname">key</param> 
        /// <returns>value</returns> 
        public string GetisFormvalue(string pname)
        {
            string s = "";
            // Posted form fields follow the same rule: an absent field gives an empty string.
            if (Request.Form[pname] == null)
            {
                return s;
            }
            else
            {
                return Request.Form[pname].ToString();
            }
        }
    }
}
