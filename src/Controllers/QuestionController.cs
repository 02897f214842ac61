/*
 * Builds numbered question lists for several practice and mock-exam modes, serves single questions
 * with their correct options marked, records answers and turns them into counts and a score.
 * Index, FZKS and StudyTask each pick question IDs, store the list in Session["MyTiKulist"], and
 * cache the question count under uid+"ktcount" and a fresh run GUID under uid+"guid". PutResult,
 * SubmitExam and ErrorQuestionReDo read that GUID back, so they only see answers from the latest
 * run, and they must come after one of those list-building actions. Table names and statement
 * variants come from base-class helpers and getSubjectlist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web.Mvc;
using System.Web.Security;
using System.Security.Cryptography;
using Angel.Models;
using Angel.Common;

namespace MiroRio.Controllers
{
    /// <summary>
    /// 答题页面
    /// </summary>
    public class QuestionController : BaseController
    {
        /// <summary>
        /// 只保留逗号分隔的数字ID
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string ToIdList(string value)
        {
            // Null and empty input come back unchanged, so a null stays null rather than becoming
            // an empty string.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Each piece is trimmed and kept only if it parses as a long, so " 12, x,7 ,3.5"
            // becomes "12,7". Negative numbers such as "-5" pass, and values beyond the long range
            // are dropped. If no piece parses, the result is an empty string.
            return string.Join(",", value.Split(',').Select(s => s.Trim()).Where(s => { long n; return long.TryParse(s, out n); }));
        }

        /// <summary>
        /// 练习模式
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            ViewBag.AngelSystemName = Angel.Common.Configs.GetValue("AngelSystemName");
            // code is a comma-separated list of class IDs, and it is filtered through ToIdList
            // before it goes into the SQL text; isRandom equal to "1" selects random order.
            string code = GetisFormvalue("code");
            string isRandom = GetisFormvalue("isRandom");
            // A new GUID marks this practice run. It is cached below and later used as the ntype
            // value that groups this run's answer rows.
            string strGuid = Guid.NewGuid().ToString();
            string strSql = string.Empty;
            DataTable dt = new DataTable();
            UOjbectClass uo = new UOjbectClass();
            List<TikuNumber> lst = new List<TikuNumber>();
            object uid = Session["uid"];
            // These two session values are read back by ErrorQuestionReDo.
            Session["sortid"] = code;
            Session["israndom"] = isRandom;
            string userTikuTable = getUserTikuTable();
            string strTikuClassorTikuTable = getUserTikuClassorTikuTable();
            try
            {
                if (isRandom == "1")
                {
                    //随机                    
                    strSql = " " + userTikuTable + " where ID in(select distinct a.ID from " + userTikuTable + " a left join " + strTikuClassorTikuTable + " b on a.ID=b.TikuId where b.ClassId in(" + ToIdList(code) + ")) order by newid() ";
                    // Both branches select the questions linked to any of the given classes; the
                    // random branch orders by newid(), the other by Sequence. Each branch uses its
                    // own named statement.
                    dt = MyBll.GetDataTableToIDWhere("selectTiku_user", strSql);

                }
                else
                {
                    //顺序
                    strSql = " " + userTikuTable + " where ID in(select distinct a.ID from " + userTikuTable + "  a left join " + strTikuClassorTikuTable + " b on a.ID=b.TikuId where b.ClassId in(" + ToIdList(code) + ")) order by Sequence asc";
                    dt = MyBll.GetDataTableToIDWhere("selectTikuOrder_user", strSql);
                }

                // Positions are numbered from 1 in query order, separate from the database ID, so
                // the first row gets number "1" whatever its ID is.
                int iNum = 1;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    TikuNumber tn = new TikuNumber();
                    tn.number = iNum.ToString();
                    tn.id = dt.Rows[i]["ID"].ToString();
                    iNum++;
                    lst.Add(tn);
                }
                // The total is cached so that PutResult can subtract the answered count from it
                // and report how many questions are still open.
                DataCache.SetCache(uid + "ktcount", dt.Rows.Count);
                DataCache.SetCache(uid + "guid", strGuid);
                uo.tikunumberlist = lst;
                Session["MyTiKulist"] = lst;
            }
            catch (Exception er)
            {
                // On failure the count is reset to 0 but a new GUID is still stored, so answers
                // from an earlier run stay out of later counts and scores.
                DataCache.SetCache(uid + "ktcount", 0);
                DataCache.SetCache(uid + "guid", strGuid);
                FileLog.WriteLog("Error：调用 MiroRio.Controllers/QuestionController/Index()方法," + er.ToString());
            }

            return View(uo);
        }

        /// <summary>
        /// 根据题目ID获取题目
        /// </summary>
        /// <returns></returns>
        public ActionResult GetQuestion()
        {
            // If no row matches or a step throws, the view still gets this empty Tiku.
            Tiku tiku = new Tiku();
            try
            {
                // Here code is a single question ID, while the id parameter is only the displayed
                // position and is copied to tiku.number.
                string code = GetisParamvalue("code");
                string number = GetisParamvalue("id");
                string lib = GetisParamvalue("lib");
                string times = GetisParamvalue("times");
                string isred = GetisParamvalue("isred");
                string userTikuTable = getUserTikuTable();
                // The ID is passed through ToIdList before it is put into the WHERE clause.
                string sql = " " + userTikuTable + " WHERE 1=1 and ID=" + ToIdList(code) + " ";
                DataTable dt = MyBll.GetDataTableToIDWhere("selectTiku_user", sql);
                foreach (DataRow dr in dt.Rows)
                {
                    tiku.ID = dr["ID"].ToString();
                    tiku.TRY_SUBJECT = dr["TRY_SUBJECT"].ToString();
                    tiku.TRY_KEY = dr["TRY_KEY"].ToString();
                    tiku.a = dr["a"].ToString();
                    tiku.b = dr["b"].ToString();
                    tiku.c = dr["c"].ToString();
                    tiku.d = dr["d"].ToString();
                    tiku.CLASS = dr["CLASS"].ToString();
                    tiku.img = dr["img"].ToString();
                    tiku.voice = dr["voice"].ToString();
                    tiku.video = dr["video"].ToString();
                    tiku.SortID = dr["SortID"].ToString();
                    tiku.SortPath = dr["SortPath"].ToString();
                    tiku.AddTime = dr["AddTime"].ToString();
                    tiku.display = dr["display"].ToString();
                    tiku.qustType = dr["qustType"].ToString();
                    tiku.number = number;//第几题
                    // Any isred value other than "1" becomes "0".
                    if (isred != "" && isred.Equals("1"))
                    {
                        tiku.isred = "1";
                    }
                    else
                    {
                        tiku.isred = "0";
                    }
                    // The stored key is trimmed and lower-cased, so " AB " matches "ab". Letters
                    // map to digits a=1, b=2, c=3, d=4 in alphabetical order, giving "12" for
                    // "ab". All 15 non-empty combinations of a to d in alphabetical order are
                    // listed; any other key, such as "ba", falls to default and leaves anwser
                    // unset and no option text changed.
                    string key = dr["TRY_KEY"].ToString().Trim().ToLower();
                    switch (key)
                    {
                        case "a":
                            tiku.anwser = "1";
                            // Only the correct options go through AnwserConvert, so CLASS terms
                            // are underlined in the correct answers' text alone.
                            tiku.a = AnwserConvert(tiku.a, tiku.CLASS);
                            break;
                        case "b":
                            tiku.anwser = "2";
                            tiku.b = AnwserConvert(tiku.b, tiku.CLASS);
                            break;
                        case "c":
                            tiku.anwser = "3";
                            tiku.c = AnwserConvert(tiku.c, tiku.CLASS);
                            break;
                        case "d":
                            tiku.anwser = "4";
                            tiku.d = AnwserConvert(tiku.d, tiku.CLASS);
                            break;
                        case "ab":
                            tiku.anwser = "12";
                            tiku.a = AnwserConvert(tiku.a, tiku.CLASS);
                            tiku.b = AnwserConvert(tiku.b, tiku.CLASS);
                            break;
                        case "ac":
                            tiku.anwser = "13";
                            tiku.a = AnwserConvert(tiku.a, tiku.CLASS);
                            tiku.c = AnwserConvert(tiku.c, tiku.CLASS);
                            break;
                        case "ad":
                            tiku.anwser = "14";
                            tiku.a = AnwserConvert(tiku.a, tiku.CLASS);
                            tiku.d = AnwserConvert(tiku.d, tiku.CLASS);
                            break;
                        case "bc":
                            tiku.anwser = "23";
                            tiku.b = AnwserConvert(tiku.b, tiku.CLASS);
                            tiku.c = AnwserConvert(tiku.c, tiku.CLASS);
                            break;
                        case "bd":
                            tiku.anwser = "24";
                            tiku.b = AnwserConvert(tiku.b, tiku.CLASS);
                            tiku.d = AnwserConvert(tiku.d, tiku.CLASS);
                            break;
                        case "cd":
                            tiku.anwser = "34";
                            tiku.c = AnwserConvert(tiku.c, tiku.CLASS);
                            tiku.d = AnwserConvert(tiku.d, tiku.CLASS);
                            break;
                        case "bcd":
                            tiku.anwser = "234";
                            tiku.b = AnwserConvert(tiku.b, tiku.CLASS);
                            tiku.c = AnwserConvert(tiku.c, tiku.CLASS);
                            tiku.d = AnwserConvert(tiku.d, tiku.CLASS);
                            break;
                        case "abc":
                            tiku.anwser = "123";
                            tiku.a = AnwserConvert(tiku.a, tiku.CLASS);
                            tiku.b = AnwserConvert(tiku.b, tiku.CLASS);
                            tiku.c = AnwserConvert(tiku.c, tiku.CLASS);
                            break;
                        case "abd":
                            tiku.anwser = "124";
                            tiku.a = AnwserConvert(tiku.a, tiku.CLASS);
                            tiku.b = AnwserConvert(tiku.b, tiku.CLASS);
                            tiku.d = AnwserConvert(tiku.d, tiku.CLASS);
                            break;
                        case "acd":
                            tiku.anwser = "134";
                            tiku.a = AnwserConvert(tiku.a, tiku.CLASS);
                            tiku.c = AnwserConvert(tiku.c, tiku.CLASS);
                            tiku.d = AnwserConvert(tiku.d, tiku.CLASS);
                            break;
                        case "abcd":
                            tiku.anwser = "1234";
                            tiku.a = AnwserConvert(tiku.a, tiku.CLASS);
                            tiku.b = AnwserConvert(tiku.b, tiku.CLASS);
                            tiku.c = AnwserConvert(tiku.c, tiku.CLASS);
                            tiku.d = AnwserConvert(tiku.d, tiku.CLASS);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception er)
            {
                FileLog.WriteLog("Error：调用 MiroRio.Controllers/QuestionController/GetQuestion()方法," + er.ToString());
            }
            return View(tiku);
        }


        /// <summary>
        /// 知识点转换
        /// </summary>
        /// <param name="conent"></param>
        /// <param name="replaces"></param>
        /// <returns></returns>
        public string AnwserConvert(string conent, string replaces)
        {
            // replaces is a comma-separated list of terms. Each non-empty term found in the text
            // has every occurrence wrapped in <u></u>; for example "red apple" with "apple,pear"
            // gives "red <u>apple</u>".
            string conentReplace = conent;
            try
            {
                if (replaces != null && replaces != "")
                {
                    string[] item = replaces.Split(',');
                    foreach (string i in item)
                    {
                        // A null conent throws here; the catch then returns null, and if an
                        // exception happens partway, whatever was replaced so far is returned.
                        if (i != "" && conentReplace.Contains(i))
                        {
                            conentReplace = conentReplace.Replace(i, "<u>" + i + "</u>");
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return conentReplace;
        }



        /// <summary>
        /// 练习模式-题目做完对结果进入数据库
        /// </summary>
        /// <param name="code"></param>
        /// <param name="token"></param>
        /// <param name="times"></param>
        /// <param name="isAB"></param>
        /// <param name="result"></param>
        /// <param name="doAnswer"></param>
        /// <param name="answer"></param>
        /// <param name="orderlist"></param>
        /// <returns></returns>
        [HttpPost]
        public JsonResult PutResult(string code, string token, string times, string isAB, string result, string doAnswer, string answer, string orderlist)
        {
            // param holds a full new row in the order the insert statement receives it: run GUID,
            // user, question ID, correct flag, result, given answer, correct answer, times and the
            // current time as text.
            List<object> param = new List<object>();
            List<object> paramUpdate = new List<object>();
            Dictionary<string, List<object>> inputParam = new Dictionary<string,List<object>>();
            object uid = Session["uid"];
            object countOnQuery = DataCache.GetCache(uid + "ktcount");

            // The row is grouped under the GUID cached by the last list-building action.
            object token_self = DataCache.GetCache(uid + "guid");
            string strSql = string.Empty;
            param.Add(token_self);
            param.Add(uid);
            param.Add(code);
            // The correct flag is 1 only when result is exactly "1"; any other value counts as
            // wrong.
            if (result == "1")
            {
                param.Add(1);
            }
            else
            {
                param.Add(0);
            }
            param.Add(result);
            param.Add(doAnswer);
            param.Add(answer);
            param.Add(times);
            param.Add(DateTime.Now.ToString());
            string memberbankTable = getMemberbankTable();
            // Subject 1 uses the base statement names; any other subject appends "s", for example
            // "insertTikuOrder_users".
            int iSubjectlist = getSubjectlist();
            string strParam = "";
            if (iSubjectlist == 1)
            {
                strParam = "";
            }
            else
            {
                strParam = "s";
            }

            // This looks for an existing row for the same run, user and question, so answering a
            // question a second time can update that row.
            strSql = string.Concat(new object[] { " ", memberbankTable, " where ntype='", token_self, "' and  Userid=", uid, " and Tiku_id=", ToIdList(code), " " });
            DataTable dt = MyBll.GetDataTableToIDWhere("selectTiKuUserInfo", strSql);


            // An existing row is updated with the new flag and answer texts, otherwise a new row
            // is inserted. This keeps one row per question per run, so the counts below are per
            // question, not per attempt.
            if (dt != null && dt.Rows.Count > 0)
            {
                // Both branches build the same update and differ only in the flag, 1 or 0.
                if (result == "1")
                {
                    paramUpdate.Add(dt.Rows[0]["id"]);
                    paramUpdate.Add(1);
                    paramUpdate.Add(result);
                    paramUpdate.Add(doAnswer);
                    paramUpdate.Add(answer);
                    inputParam.Add("updateTikuOrder_user" + strParam, paramUpdate);
                    MyBll.InsUpdDelDataTableToParam(inputParam);
                }
                else
                {
                    paramUpdate.Add(dt.Rows[0]["id"]);
                    paramUpdate.Add(0);
                    paramUpdate.Add(result);
                    paramUpdate.Add(doAnswer);
                    paramUpdate.Add(answer);
                    inputParam.Add("updateTikuOrder_user" + strParam, paramUpdate);
                    MyBll.InsUpdDelDataTableToParam(inputParam);
                }
            }
            else
            {
                inputParam.Add("insertTikuOrder_user" + strParam, param);
                MyBll.InsUpdDelDataTableToParam(inputParam);
            }



            // The correct and wrong counts are read from the run's rows in two queries, each
            // returning one row with a mycount column.
            strSql = string.Concat(new object[] { " ", memberbankTable, " where ntype='", token_self, "' and Userid=", uid, " and Tiku_isok=1 " });
            DataTable dt_Ok = MyBll.GetDataTableToIDWhere("selectTikuAnswercount_user", strSql);
            int answerSuccessCount = Convert.ToInt32(dt_Ok.Rows[0]["mycount"]);
            strSql = string.Concat(new object[] { " ", memberbankTable, " where ntype='", token_self, "' and Userid=", uid, " and Tiku_isok=0 " });
            DataTable dt_No = MyBll.GetDataTableToIDWhere("selectTikuAnswercount_user", strSql);
            int answerNoCount = Convert.ToInt32(dt_No.Rows[0]["mycount"]);

            // Unanswered is the cached total minus the answered rows; for 50 questions with 30
            // correct and 5 wrong this gives 15. A missing cache entry converts to 0.
            int No = Convert.ToInt32(countOnQuery) - (answerSuccessCount + answerNoCount);

            // The JSON carries correct as Success, unanswered as NoWrite and wrong as Error.
            return Json(new AjaxResult { Success = answerSuccessCount, NoWrite = No, Error = answerNoCount });
        }


        /// <summary>
        /// 题目练习结束后汇总积分
        /// </summary>
        public ActionResult SubmitExam()
        {
            UserScore uscore = new UserScore();
            try
            {
                object uid = Session["uid"];
                // The same cache keys as PutResult are read, so this scores the run started by the
                // last list-building action.
                object task = DataCache.GetCache(uid + "guid");
                object count = DataCache.GetCache(uid + "ktcount");
                string memberbankTable = getMemberbankTable();
                string strSql = string.Concat(new object[] { "  ", memberbankTable, " where ntype='", task, "' and Userid=", uid, " and Tiku_isok=1 " });
                DataTable dt_Ok = MyBll.GetDataTableToIDWhere("selectTikuAnswercount_user", strSql);
                int OK = Convert.ToInt32(dt_Ok.Rows[0]["mycount"]);
                strSql = string.Concat(new object[] { "  ", memberbankTable, " where ntype='", task, "' and Userid=", uid, " and Tiku_isok=0 " });
                DataTable dt_No = MyBll.GetDataTableToIDWhere("selectTikuAnswercount_user", strSql);
                int No = Convert.ToInt32(dt_No.Rows[0]["mycount"]);

                // If uid is missing, ToString throws and the view gets an empty UserScore.
                uscore.UserID = uid.ToString();
                uscore.TotalCount = Convert.ToInt32(count);
                uscore.CountOk = OK;
                uscore.CountEr = No;
                // The score is correct divided by total times 100, rounded to two decimals: 37 of
                // 50 gives 74, 2 of 3 gives 66.67. With a total of 0 the float division gives NaN
                // or infinity, Convert.ToDecimal throws, and the exception is logged with TScore
                // left at its default.
                double tscore = Convert.ToDouble(Math.Round(Convert.ToDecimal(((float)(uscore.CountOk) / uscore.TotalCount * 100)), 2));
                uscore.TScore = tscore;

            }
            catch (Exception er)
            {
                FileLog.WriteLog("Error：调用 MiroRio.Controllers/QuestionController/SubmitExam()方法," + er.ToString());
            }
            return View(uscore);
        }



        /// <summary>
        /// 练习模式-错题重做
        /// </summary>
        /// <returns></returns>
        public ActionResult ErrorQuestionReDo()
        {
            object sortid = Session["sortid"];
            object isRandom = Session["israndom"];
            string strSql = string.Empty;
            DataTable dt = new DataTable();
            UOjbectClass uo = new UOjbectClass();
            List<TikuNumber> lst = new List<TikuNumber>();
            object uid = Session["uid"];
            // The run GUID is not renewed, so answers given during the redo update the same run's
            // rows.
            object task = DataCache.GetCache(uid + "guid");
            string userTikuTable = getUserTikuTable();
            string memberbankTable = getMemberbankTable();

            try
            {
                // This selects the questions answered correctly in the current run; they are only
                // used below to remove them from the list, so their order does not matter.
                strSql = " " + userTikuTable + " where id in(select Tiku_id from "+memberbankTable+" where ntype='" +task+"' and Userid=" + uid + " and Tiku_isok=1) order by newid() ";
                dt = MyBll.GetDataTableToIDWhere("selectTiku_user", strSql);


                int iNum = 1;
                // The cast returns the session list object itself, so the removals change it in
                // place. If the session holds no list, the following calls throw and the catch
                // leaves the model with an empty list.
                List<TikuNumber> olLst = (List<TikuNumber>)Session["MyTiKulist"];
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // A correct question not in the list gives null, and removing null leaves the
                    // list as it was.
                    TikuNumber dolLst = olLst.FirstOrDefault(t => t.id == dt.Rows[i]["ID"].ToString());
                    olLst.Remove(dolLst);
                }
                // The remaining entries, wrong and unanswered ones, are renumbered from 1; for IDs
                // 10, 11, 12 and 13 with 11 and 13 correct, 10 and 12 become numbers 1 and 2. The
                // new entries do not copy isred.
                for (int i = 0; i < olLst.Count; i++)
                {
                    TikuNumber tn = new TikuNumber();
                    tn.number = iNum.ToString();
                    tn.id = olLst[i].id;
                    iNum++;
                    lst.Add(tn);
                }
                uo.tikunumberlist = lst;
                // Storing the shortened list means a later redo narrows it again, and a question
                // answered correctly during the redo drops out because its row was updated to
                // correct.
                Session["MyTiKulist"] = lst;
            }
            catch (Exception er)
            {
                FileLog.WriteLog("Error：调用 MiroRio.Controllers/QuestionController/ErrorQuestionReDo()方法," + er.ToString());
            }
            ViewBag.AngelSystemName = Angel.Common.Configs.GetValue("AngelSystemName");
            return View(uo);
        }

        /// <summary>
        /// 练习模式-全局错题重做
        /// </summary>
        /// <returns></returns>
        public ActionResult GlobalErrorQuestionReDo()
        {
            ViewBag.AngelSystemName = Angel.Common.Configs.GetValue("AngelSystemName");
            string strSql = string.Empty;
            DataTable dt = new DataTable();
            UOjbectClass uo = new UOjbectClass();
            List<TikuNumber> lst = new List<TikuNumber>();

            try
            {
                object uid = Session["uid"];
                string userTikuTable = getUserTikuTable();
                string memberbankTable = getMemberbankTable();
                // Without an ntype filter this gathers every question the user has ever had a
                // wrong row for, across all runs, with duplicates removed. A question that was
                // wrong in one run and right in another still appears.
                strSql = " " + userTikuTable + " where id in(select distinct Tiku_id from " + memberbankTable + " where Userid=" + uid + " and Tiku_isok=0) order by newid() ";
                dt = MyBll.GetDataTableToIDWhere("selectTiku_user", strSql);

                int iNum = 1;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    TikuNumber tn = new TikuNumber();
                    tn.number = iNum.ToString();
                    tn.id = dt.Rows[i]["ID"].ToString();
                    iNum++;
                    lst.Add(tn);
                }
                // Neither the session list nor the cached GUID and count are changed here, so
                // answers posted from this view are recorded under the last run's GUID.
                uo.tikunumberlist = lst;
            }
            catch (Exception er)
            {
                FileLog.WriteLog("Error：调用 MiroRio.Controllers/QuestionController/GlobalErrorQuestionReDo()方法," + er.ToString());
            }
            return View(uo);
        }

        /// <summary>
        /// 清除练习全局错题
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult ErrorQuestionTruncate()
        {
            int ijson = 0;
            string strMessage = string.Empty;
            try
            {
                object uid = Session["uid"];
                // The statement variant is chosen as in PutResult: subject 1 plain, others with an
                // "s" suffix.
                int iSubjectlist = getSubjectlist();
                string strParam = "";
                if (iSubjectlist == 1)
                {
                    strParam = "";
                }
                else
                {
                    strParam = "s";
                }

                List<object> param = new List<object>();
                Dictionary<string, List<object>> inputParam = new Dictionary<string, List<object>>();

                // The named delete statement receives only the user ID.
                param.Add(uid);
                inputParam.Add("deleteTiKuUserInfo" + strParam, param);
                MyBll.InsUpdDelDataTableToParam(inputParam);

                // The result is 1 with a success message, or 0 with a failure message if the
                // statement throws.
                ijson = 1;
                strMessage = "清除错题完毕!";
            }
            catch (Exception er)
            {
                FileLog.WriteLog("Error：调用 MiroRio.Controllers/QuestionController/ErrorQuestionTruncate()方法," + er.ToString());
                ijson = 0;
                strMessage = "清除失败";
            }

            return Json(new AjaxResult { Success = ijson, message = strMessage });
        }


        /// <summary>
        /// 仿真考试
        /// </summary>
        /// <returns></returns>
        public ActionResult FZKS()
        {
            ViewBag.AngelSystemName = Angel.Common.Configs.GetValue("AngelSystemName");
            // A new GUID starts a new mock-exam run; it is cached only once the list is built.
            string strGuid = Guid.NewGuid().ToString();
            UOjbectClass uo = new UOjbectClass();
            List<TikuNumber> lst = new List<TikuNumber>();
            DataTable dt = new DataTable();
            object uid = Session["uid"];
            string str1 = string.Empty;
            string str2 = string.Empty;
            string str3 = string.Empty;
            string str4 = string.Empty;
            // Subject 1 draws from AExam_Tiku in two groups of 40 and 60; other subjects draw from
            // AExam_Tikuks in three groups of 20, 20 and 10 by qustType.
            int iSubjectlist = getSubjectlist();
            string strParam = "";
            if (iSubjectlist == 1)
            {
                strParam = "";
            }
            else
            {
                strParam = "s";
            }
            // Each settings row gives a class in SortId and a number in Fzks_percentage. Rows
            // whose Fzks_percentage is '0' are dropped, and the rest are copied into a table
            // cloned from the same schema.
            DataTable dtQueryFzks = MyBll.GetDataTableToID("QueryAExamFzksInfo" + strParam);

            DataRow[] FZKSresult = dtQueryFzks.Select("Fzks_percentage <> '0'");
            DataTable FZKSdatatable = dtQueryFzks.Clone();
            foreach (DataRow dr in FZKSresult)
            {
                FZKSdatatable.Rows.Add(dr.ItemArray);
            }


            if (iSubjectlist == 1)
            {
                // Fzks_percentage is used directly as the row count in top. For rows (3, 10) and
                // (5, 20) this builds "select top 10 TikuId ... ClassId=3 union select top 20 ...
                // ClassId=5"; union removes duplicates, so the pool can hold fewer IDs than the
                // sum.
                if (dtQueryFzks != null && dtQueryFzks.Rows.Count > 0)
                {
                    for (int i = 0; i < FZKSdatatable.Rows.Count; i++)
                    {
                        int id = Convert.ToInt32(FZKSdatatable.Rows[i]["SortId"]);
                        int num = Convert.ToInt32(FZKSdatatable.Rows[i]["Fzks_percentage"]);

                        if (i == 0)
                        {
                            str1 = str1 + " select top " + num + " TikuId from dbo.AExam_TikuClass_Tiku  where ClassId=" + id + "";
                        }
                        else
                        {
                            str1 = str1 + " union select top " + num + " TikuId from dbo.AExam_TikuClass_Tiku  where ClassId=" + id + "";
                        }
                    }
                }
                // With no settings the pool becomes " select 0", which keeps the in() and not in()
                // clauses valid SQL and makes them match only an ID of 0.
                if (str1 == string.Empty)
                {
                    // 没有抽题设置时，抽题范围为空
                    str1 = " select 0";
                }
                DataTable dtCount = MyBll.GetResult("select count(*) from AExam_Tiku where c='0' and d='0'");
                if (Convert.ToInt32(dtCount.Rows[0][0]) > 40)
                {
                    // Up to 40 of those rows are taken from the pool; a shortfall is filled from
                    // rows outside the pool with the same condition, so 28 found gives 12 more.
                    str2 = str2 + "select top 40 * from AExam_Tiku where ID in( " + str1;
                    str2 = str2 + " ) and c='0' and d='0' order by newid()";
                    int topvalue2 = 0;
                    DataTable dt2 = MyBll.GetResult(str2);
                    // The copy keeps dt2's schema so rows from the second query can be imported
                    // into it.
                    DataTable dt2_2 = dt2.Copy();
                    if (dt2 != null && dt2.Rows.Count < 40)
                    {
                        topvalue2 = 40 - dt2.Rows.Count;
                        string str2_1 = "select top " + topvalue2 + " * from AExam_Tiku where ID not in(" + str1 + ") and (c='0' and d='0') order by newid() ";
                        DataTable dt2_1 = MyBll.GetResult(str2_1);
                        foreach (DataRow dr in dt2_1.Rows)
                        {
                            dt2_2.ImportRow(dr);
                        }
                    }

                    // The second group takes up to 60 rows where both c and d differ from '0',
                    // with the same refill; rows where only one of them is '0' belong to neither
                    // group.
                    str3 = str3 + " select top 60 * from AExam_Tiku where ID in(  " + str1;
                    str3 = str3 + " ) and c <> '0' and d <> '0' order by newid() ";
                    int topvalue3 = 0;
                    DataTable dt3 = MyBll.GetResult(str3);
                    DataTable dt3_1 = dt3.Copy();
                    if (dt3 != null && dt3.Rows.Count < 60)
                    {
                        topvalue3 = 60 - dt3.Rows.Count;
                        string str2_2 = "select top " + topvalue3 + " * from AExam_Tiku where ID not in(" + str1 + ") and (c<>'0' and d<>'0') order by newid() ";
                        DataTable dt3_2 = MyBll.GetResult(str2_2);
                        foreach (DataRow dr in dt3_2.Rows)
                        {
                            dt3_1.ImportRow(dr);
                        }
                    }
                    // The result is the first group followed by the second, up to 100 rows.
                    dt = dt2_2.Copy();
                    foreach (DataRow dr2 in dt3_1.Rows)
                    {
                        dt.ImportRow(dr2);
                    }
                }
                else
                {
                    dt = MyBll.GetResult("select top 100 * from AExam_Tiku order by newid()");
                }
            }
            else
            {
                if (dtQueryFzks != null && dtQueryFzks.Rows.Count > 0)
                {
                    for (int i = 0; i < FZKSdatatable.Rows.Count; i++)
                    {
                        int id = Convert.ToInt32(FZKSdatatable.Rows[i]["SortId"]);
                        int num = Convert.ToInt32(FZKSdatatable.Rows[i]["Fzks_percentage"]);

                        if (i == 0)
                        {
                            str1 = str1 + " select top " + num + " TikuId from dbo.AExam_TikuClass_Tikuks  where ClassId=" + id + " ";
                        }
                        else
                        {
                            str1 = str1 + " union select top " + num + " TikuId from dbo.AExam_TikuClass_Tikuks  where ClassId=" + id + " ";
                        }
                    }
                }
                if (str1 == string.Empty)
                {
                    str1 = " select 0";
                }
                DataTable dtCount = MyBll.GetResult("select count(*) from AExam_Tikuks where qustType='001' ");
                if (Convert.ToInt32(dtCount.Rows[0][0]) > 20)
                {
                    // Groups are 20 of '001', 20 of '002' and 10 of '003', each filled from the
                    // pool first and then from outside it, and joined in that order for up to 50
                    // rows.
                    str2 = str2 + "select top 20 * from AExam_Tikuks where ID in( " + str1;
                    str2 = str2 + " ) and qustType='001' order by newid()";
                    int topvalue2 = 0;
                    DataTable dt2 = MyBll.GetResult(str2);
                    DataTable dt2_2 = dt2.Copy();
                    if (dt2 != null && dt2.Rows.Count < 20)
                    {
                        topvalue2 = 20 - dt2.Rows.Count;
                        string str2_1 = "select top " + topvalue2 + " * from AExam_Tikuks where ID not in(" + str1 + ") and qustType='001' order by newid() ";
                        DataTable dt2_1 = MyBll.GetResult(str2_1);
                        foreach (DataRow dr in dt2_1.Rows)
                        {
                            dt2_2.ImportRow(dr);
                        }
                    }



                    str3 = str3 + " select top 20 * from AExam_Tikuks where ID in(  " + str1;
                    str3 = str3 + " ) and qustType='002' order by newid() ";

                    int topvalue3 = 0;
                    DataTable dt3 = MyBll.GetResult(str3);
                    DataTable dt3_1 = dt3.Copy();
                    if (dt3 != null && dt3.Rows.Count < 20)
                    {
                        topvalue3 = 20 - dt3.Rows.Count;
                        string str2_2 = "select top " + topvalue3 + " * from AExam_Tikuks where ID not in(" + str1 + ") and qustType='002' order by newid() ";
                        DataTable dt3_2 = MyBll.GetResult(str2_2);
                        foreach (DataRow dr in dt3_2.Rows)
                        {
                            dt3_1.ImportRow(dr);
                        }
                    }

                    str4 = "select top 10 * from AExam_Tikuks where ID in(  " + str1 + " ) and qustType='003' order by newid() ";

                    int topvalue4 = 0;
                    DataTable dt4 = MyBll.GetResult(str4);
                    DataTable dt4_1 = dt4.Copy();
                    if (dt4 != null && dt4.Rows.Count < 10)
                    {
                        topvalue4 = 10 - dt4.Rows.Count;
                        string str2_3 = "select top " + topvalue4 + " * from AExam_Tikuks where ID not in(" + str1 + ") and qustType='003' order by newid() ";
                        DataTable dt4_2 = MyBll.GetResult(str2_3);
                        foreach (DataRow dr in dt4_2.Rows)
                        {
                            dt4_1.ImportRow(dr);
                        }
                    }
                    dt = dt2_2.Copy();
                    foreach (DataRow dr2 in dt3_1.Rows)
                    {
                        dt.ImportRow(dr2);
                    }
                    foreach (DataRow dr3 in dt4_1.Rows)
                    {
                        dt.ImportRow(dr3);
                    }
                }
                else
                {
                    dt = MyBll.GetResult("select top 50 * from AExam_Tikuks order by newid()");
                }
            }
            try
            {
                int iNum = 1;
                // For subject 4, every question in a list of 10 or fewer gets isred "1"; in longer
                // lists the loop below marks the last 10. Every other subject gets "0" throughout.
                if (dt.Rows.Count <= 10)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        TikuNumber tn = new TikuNumber();
                        tn.number = iNum.ToString();
                        tn.id = dt.Rows[i]["ID"].ToString();
                        if (iSubjectlist == 4)
                        {
                            tn.isred = "1";
                        }
                        else
                        {
                            tn.isred = "0";
                        }
                        iNum++;
                        lst.Add(tn);
                    }
                }
                else
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        TikuNumber tn = new TikuNumber();
                        tn.number = iNum.ToString();
                        tn.id = dt.Rows[i]["ID"].ToString();
                        tn.isred = "0";
                        iNum++;
                        lst.Add(tn);
                    }
                    // The loop runs from the last index down to Count - 10; with 50 questions it
                    // marks indices 49 to 40, numbers 41 to 50, which is the '003' group when each
                    // group is filled.
                    for (int i = lst.Count - 1; i > lst.Count - 11; i--)
                    {
                        if (iSubjectlist == 4)
                        {
                            lst[i].isred = "1";
                        }
                        else
                        {
                            lst[i].isred = "0";
                        }
                    }

                }
                uo.tikunumberlist = lst;
                Session["MyTiKulist"] = lst;
                // The count and GUID are cached only after the list is built, so PutResult and
                // SubmitExam work against this exam run.
                DataCache.SetCache(uid + "ktcount", dt.Rows.Count);
                DataCache.SetCache(uid + "guid", strGuid);
            }
            catch (Exception er)
            {
                // On failure the count is 0 and a new GUID is still stored, keeping older answers
                // out of this run's counts.
                DataCache.SetCache(uid + "ktcount", 0);
                DataCache.SetCache(uid + "guid", strGuid);
                FileLog.WriteLog("Error：调用 MiroRio.Controllers/QuestionController/FZKS()方法," + er.ToString());
            }

            return View(uo);
        }

        /// <summary>
        /// 练习模式-题目
        /// </summary>
        /// <returns></returns>
        public ActionResult StudyTask()
        {
            ViewBag.AngelSystemName = Angel.Common.Configs.GetValue("AngelSystemName");
            // lib is a parent class ID; questions are picked from every class whose ParentID
            // equals it.
            string lib = GetisParamvalue("lib");
            string strGuid = Guid.NewGuid().ToString();
            object uid = Session["uid"];
            string strSql = string.Empty;
            DataTable dt = new DataTable();
            UOjbectClass uo = new UOjbectClass();
            List<TikuNumber> lst = new List<TikuNumber>();
            string userTikuClassTable = getUserTikuClassTable();
            string userTikuTable = getUserTikuTable();
            string tikuClassorTikuTable = getUserTikuClassorTikuTable();
            try
            {
                // The ID is filtered through ToIdList, and the questions come back in random
                // order.
                strSql = " " + userTikuTable + " where ID in(select distinct a.ID from " + userTikuTable + "  a left join " + tikuClassorTikuTable + " b on a.ID=b.TikuId where b.ClassId in (select id from " + userTikuClassTable + " where ParentID =" + ToIdList(lib) + ")) order by newid() ";
                dt = MyBll.GetDataTableToIDWhere("selectTikuLearningTest_user", strSql);

                // Numbering, caching and the session list work as in Index, but the sortid and
                // israndom session values are not set here.
                int iNum = 1;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    TikuNumber tn = new TikuNumber();
                    tn.number = iNum.ToString();
                    tn.id = dt.Rows[i]["ID"].ToString();
                    iNum++;
                    lst.Add(tn);
                }
                DataCache.SetCache(uid + "ktcount", dt.Rows.Count);
                DataCache.SetCache(uid + "guid", strGuid);
                uo.tikunumberlist = lst;
                Session["MyTiKulist"] = lst;
            }
            catch (Exception er)
            {
                DataCache.SetCache(uid + "ktcount", 0);
                DataCache.SetCache(uid + "guid", strGuid);
                FileLog.WriteLog("Error：调用 MiroRio.Controllers/QuestionController/StudyTask()方法," + er.ToString());
            }
            return View(uo);
        }





    }
}
