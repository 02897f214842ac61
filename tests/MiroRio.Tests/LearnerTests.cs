/*
 * Tests the learner pages, with each test starting from an empty database. Most tests build a
 * question bank through the admin APIs and sign a member in with Browser.SignIn. They then drive
 * the Home, Question and Account controllers in order and read the view models, JSON data and
 * session. A drill is started with QuestionController.Index. The later answer, score and redo
 * calls act on that drill. The mock-exam tests insert rows straight through BaseService so they
 * can reach the numbers the exam draws.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Angel.Common;
using Angel.DAL;
using Angel.Models;
using MiroRio.Controllers;
using MiroRio.ControllersApi.Admin;
using Xunit;

namespace MiroRio.Tests
{
    /// <summary>
    /// Shares the "database" collection with the admin tests, so no two tests touch the database
    /// file at once.
    /// </summary>
    [Collection("database")]
    public class LearnerTests
    {
        private readonly Browser browser = new Browser();

        public LearnerTests()
        {
            Site.NewDatabase();
        }

        /// <summary>
        /// Subject 1: top category 1 (given), hidden top category 2 (given), child categories 3
        /// and 4 under 1, child 5 under 1 not given; questions 1-2 in category 3, 3 in 4.
        /// </summary>
        private static void SubjectOneBank()
        {
            // Ids follow insertion order: top categories "law" 1 and "hidden" 2; children
            // "licence" 3, "signals" 4 and "other" 5; questions 1 to 3 in the order posted.
            Site.Request("api/ATikuClassApi/Postadd");
            ATikuClassApiController top = new ATikuClassApiController();
            top.Postadd(new TikuClass { SortName = "law", ViewFlag = "1", ParentID = "0", Sequence = "2" });
            top.Postadd(new TikuClass { SortName = "hidden", ViewFlag = "0", ParentID = "0", Sequence = "1" });
            ATikuClass1ApiController child = new ATikuClass1ApiController();
            child.Postadd(new TikuClass { SortName = "licence", ViewFlag = "1", ParentID = "1", Sequence = "2" });
            child.Postadd(new TikuClass { SortName = "signals", ViewFlag = "1", ParentID = "1", Sequence = "1" });
            child.Postadd(new TikuClass { SortName = "other", ViewFlag = "1", ParentID = "1", Sequence = "3" });
            ATikuApiController tiku = new ATikuApiController();
            tiku.Postadd(new Tiku { TRY_SUBJECT = "carry?", TRY_KEY = "A", a = "driving licence", b = "b", c = "c", d = "d", CLASS = "licence", SortID = "3", Sequence = "2" });
            tiku.Postadd(new Tiku { TRY_SUBJECT = "age?", TRY_KEY = "B", a = "16", b = "18", c = "0", d = "0", SortID = "3", Sequence = "1" });
            tiku.Postadd(new Tiku { TRY_SUBJECT = "red?", TRY_KEY = "B", a = "go", b = "stop", c = "0", d = "0", SortID = "4", Sequence = "3" });
            // The tree given to member 1 for subject 1 holds top categories 1 and 2 and children 3
            // and 4, but not child 5.
            List<TikuTree> given = new List<TikuTree>
            {
                new TikuTree { id = "1", children = new List<TikuTree> { new TikuTree { id = "3" }, new TikuTree { id = "4" } } },
                new TikuTree { id = "2" }
            };
            new AMemberApiController().Postaddrole(new MemberRole { userid = "1", Subject = "1", data = given });
        }

        /// <summary>
        /// Reads the question ids of the list from the view model, keeping their order.
        /// </summary>
        private static string[] Numbers(ActionResult result)
        {
            return ((UOjbectClass)((ViewResult)result).Model).tikunumberlist.Select(t => t.id).ToArray();
        }

        /// <summary>
        /// Sends an answer for the question with the given code. The flag becomes "1" for a right
        /// answer and "0" for a wrong one. The tests read the success, error and unanswered counts
        /// that come back.
        /// </summary>
        private AjaxResult Answer(int code, bool right)
        {
            JsonResult json = browser.Open(new QuestionController()).PutResult(code.ToString(), null, "3", null, right ? "1" : "0", "A", "A", null);
            return (AjaxResult)json.Data;
        }

        [Fact]
        public void CaptchaIsDrawnAsGifAndKeptInSession()
        {
            // The action writes the image bytes to the response and keeps the code in the session.
            // The test checks for 5 characters with no '0', 'I' or 'L', and for bytes that start
            // with "GIF8".
            browser.Open(new CheckCodeController()).Index();
            string code = (string)browser.Session["checkcode"];
            Assert.Equal(5, code.Length);
            Assert.DoesNotContain(code, c => c == '0' || c == 'I' || c == 'L');
            Assert.Equal("GIF8", System.Text.Encoding.ASCII.GetString(browser.Bytes, 0, 4));
        }

        [Fact]
        public void SignInNeedsTheCaptchaTheRightPasswordAndAnUnexpiredMember()
        {
            Site.Request("api/AMemberApi/Postadd");
            // Member 1 "stu1" is still valid; member 2 "old" has an expiry in the past.
            new AMemberApiController().Postadd(new MemberUser { UserName = "stu1", PassWord = "pw", Subject = "1", Expiration = "2099-01-01" });
            new AMemberApiController().Postadd(new MemberUser { UserName = "old", PassWord = "pw", Subject = "1", Expiration = "2000-01-01" });
            // Puts a known code in the session before each try, since the captcha is checked
            // against the session value.
            System.Func<string, string, string, ActionResult> login = (user, password, code) =>
            {
                browser.Session["checkcode"] = "AB3CD";
                return browser.Open(new AccountController()).Login(user, password, code);
            };

            // Refused in turn for a wrong code, an empty code, an expired member, no user name and
            // a wrong password. Each returns the login view rather than a redirect.
            Assert.IsType<ViewResult>(login("stu1", "pw", "XXXXX"));
            Assert.IsType<ViewResult>(login("stu1", "pw", ""));
            Assert.IsType<ViewResult>(login("old", "pw", "AB3CD"));
            Assert.IsType<ViewResult>(login(null, null, "AB3CD"));
            Assert.IsType<ViewResult>(login("stu1", "bad", "AB3CD"));
            // The code is used up by the failed try.
            Assert.IsType<ViewResult>(browser.Open(new AccountController()).Login("stu1", "pw", "AB3CD"));
            Assert.Null(browser.Session["uid"]);

            // The lower-case code still matches "AB3CD", so the check ignores case. Member id 1
            // and subject "1" are then in the session.
            RedirectResult home = (RedirectResult)login("stu1", "pw", "ab3cd");
            Assert.Equal("/Home/Index", home.Url);
            Assert.Equal(1, browser.Session["uid"]);
            Assert.Equal("1", browser.Session["subject"].ToString());
            // After five refused tries and one sign-in, the log list counts one entry.
            Site.Request("api/AMemberApi/Loglist", "page=1&limit=10");
            Assert.Equal(1, (int)Site.Json(new AMemberApiController().Loglist())["count"]);
        }

        [Fact]
        public void PagesWithoutASessionSendTheVisitorToLogin()
        {
            HomeController home = browser.Open(new HomeController());
            // InvokeAction runs the action's filters. With no uid in the session, a script
            // redirect to the login page is written and the response is ended, and
            // FakeResponse.End throws ResponseEnded.
            Assert.Throws<ResponseEnded>(() => home.ActionInvoker.InvokeAction(home.ControllerContext, "Index"));
            Assert.Contains("location='/Account/Login'", browser.Written);
        }

        [Fact]
        public void HomeListsTheMembersVisibleTopCategoriesAndProjectTheirChildren()
        {
            SubjectOneBank();
            browser.SignIn(1, "1");
            UOjbectClass home = (UOjbectClass)((ViewResult)browser.Open(new HomeController()).Index()).Model;
            // "hidden" is given to the member but has ViewFlag "0", so only "law" is listed.
            Assert.Equal(new[] { "law" }, home.Tikulist.Select(c => c.SortName));

            browser.Query["lib"] = "1";
            // For lib 1 the children given to the member are listed by Sequence: "signals" (1)
            // before "licence" (2). "other" is left out because it was not given.
            UOjbectClass project = (UOjbectClass)((ViewResult)browser.Open(new HomeController()).Project()).Model;
            Assert.Equal(new[] { "signals", "licence" }, project.Tikulist.Select(c => c.SortName));
            // A lib value that is not a number leaves the view without a model.
            browser.Query["lib"] = "x";
            Assert.Null(((ViewResult)browser.Open(new HomeController()).Project()).Model);
        }

        [Fact]
        public void DrillListsTheChosenCategoriesInOrderOrShuffled()
        {
            SubjectOneBank();
            browser.SignIn(1, "1");
            browser.Form["code"] = "3,4";
            browser.Form["isRandom"] = "0";
            // With isRandom "0", categories follow the code order and questions follow their
            // Sequence. Category 3 gives question 2 (Sequence 1) and then question 1 (Sequence 2),
            // and category 4 gives question 3.
            Assert.Equal(new[] { "2", "1", "3" }, Numbers(browser.Open(new QuestionController()).Index()));
            browser.Form["code"] = "3";
            browser.Form["isRandom"] = "1";
            // A shuffled list is sorted before it is compared, so only its members are checked.
            Assert.Equal(new[] { "1", "2" }, Numbers(browser.Open(new QuestionController()).Index()).OrderBy(s => s));
        }

        [Fact]
        public void StudyTaskListsEveryQuestionUnderTheParent()
        {
            SubjectOneBank();
            browser.SignIn(1, "1");
            browser.Query["lib"] = "1";
            // lib 1 gathers the questions of every child category under top category 1.
            Assert.Equal(new[] { "1", "2", "3" }, Numbers(browser.Open(new QuestionController()).StudyTask()).OrderBy(s => s));
        }

        [Fact]
        public void QuestionShowsItsKeyAsDigitsAndUnderlinesKnowledgePointsInRightOptions()
        {
            Site.Request("api/ATikuApi/Postadd");
            // The key " BD " becomes "24": spaces are dropped, then B is 2 and D is 4. With isred
            // "1", the knowledge points "stop" and "sign" are underlined in right options b and d.
            // Option a is wrong and stays as it was.
            new ATikuApiController().Postadd(new Tiku { TRY_SUBJECT = "q", TRY_KEY = " BD ", a = "stop sign", b = "stop line", c = "c", d = "sign here", CLASS = "stop,sign", SortID = "1" });
            new ATikuApiController().Postadd(new Tiku { TRY_SUBJECT = "q", TRY_KEY = "ba", a = "stop", b = "stop", CLASS = "stop", SortID = "1" });
            browser.SignIn(1, "1");
            browser.Query["code"] = "1";
            browser.Query["id"] = "7";
            browser.Query["isred"] = "1";
            // number comes from the id query value "7".
            Tiku tiku = (Tiku)((ViewResult)browser.Open(new QuestionController()).GetQuestion()).Model;
            Assert.Equal(new[] { "24", "7", "1" }, new[] { tiku.anwser, tiku.number, tiku.isred });
            Assert.Equal(new[] { "stop sign", "<u>stop</u> line", "<u>sign</u> here" }, new[] { tiku.a, tiku.b, tiku.d });

            browser.Query["code"] = "2";
            browser.Query["isred"] = "";
            tiku = (Tiku)((ViewResult)browser.Open(new QuestionController()).GetQuestion()).Model;
            // For the key "ba" no digits are given, an empty isred becomes "0", and no option is
            // underlined.
            Assert.Equal(new[] { null, "0", "stop" }, new[] { tiku.anwser, tiku.isred, tiku.b });
        }

        [Fact]
        public void AnswersAreSavedOncePerQuestionAndRunThenScoredAndRedone()
        {
            SubjectOneBank();
            browser.SignIn(1, "1");
            browser.Form["code"] = "3,4";
            // Starts a drill of questions 2, 1 and 3; the answers that follow are counted against
            // it.
            browser.Open(new QuestionController()).Index();

            // One right answer leaves 1 success, 0 errors and 2 questions unanswered.
            AjaxResult counts = Answer(1, true);
            Assert.Equal(new[] { 1, 0, 2 }, new[] { counts.Success, counts.Error, counts.NoWrite });
            Answer(2, true);
            // Question 2 is answered twice but counted once, as the later wrong answer, so the
            // counts become 1, 1, 1.
            counts = Answer(2, false);
            Assert.Equal(new[] { 1, 1, 1 }, new[] { counts.Success, counts.Error, counts.NoWrite });

            UserScore score = (UserScore)((ViewResult)browser.Open(new QuestionController()).SubmitExam()).Model;
            // One right answer out of 3 questions scores 33.33.
            Assert.Equal(new[] { 3, 1, 1 }, new[] { score.TotalCount, score.CountOk, score.CountEr });
            Assert.Equal(33.33, score.TScore);

            // The redo list holds the wrong question 2 and the unanswered question 3. Answering 3
            // correctly leaves only 2.
            Assert.Equal(new[] { "2", "3" }, Numbers(browser.Open(new QuestionController()).ErrorQuestionReDo()));
            Answer(3, true);
            Assert.Equal(new[] { "2" }, Numbers(browser.Open(new QuestionController()).ErrorQuestionReDo()));
        }

        [Fact]
        public void ScoreOfAnEmptyRunIsZero()
        {
            browser.SignIn(1, "1");
            // No category 99 exists, so the drill is empty, and the score is 0 for a total of 0.
            browser.Form["code"] = "99";
            browser.Open(new QuestionController()).Index();
            UserScore score = (UserScore)((ViewResult)browser.Open(new QuestionController()).SubmitExam()).Model;
            Assert.Equal(0, score.TotalCount);
            Assert.Equal(0, score.TScore);
        }

        [Fact]
        public void EveryWrongAnswerIsRedoneUntilCleared()
        {
            SubjectOneBank();
            browser.SignIn(1, "1");
            browser.Form["code"] = "3";
            browser.Open(new QuestionController()).Index();
            // Wrong answers from two separate drills both reach the global redo list.
            Answer(1, false);
            browser.Form["code"] = "4";
            browser.Open(new QuestionController()).Index();
            Answer(3, false);
            Assert.Equal(new[] { "1", "3" }, Numbers(browser.Open(new QuestionController()).GlobalErrorQuestionReDo()).OrderBy(s => s));

            QuestionController linked = browser.Open(new QuestionController());
            // Through the invoker, whose request is always GET, no action runs, and the list still
            // holds both questions. The direct call that follows clears it.
            Assert.False(linked.ActionInvoker.InvokeAction(linked.ControllerContext, "ErrorQuestionTruncate"));
            Assert.Equal(2, Numbers(browser.Open(new QuestionController()).GlobalErrorQuestionReDo()).Length);
            JsonResult cleared = browser.Open(new QuestionController()).ErrorQuestionTruncate();
            Assert.Equal(1, ((AjaxResult)cleared.Data).Success);
            Assert.Empty(Numbers(browser.Open(new QuestionController()).GlobalErrorQuestionReDo()));
        }

        /// <summary>
        /// Inserts count rows of the given qustType, with c and d both set to c, in one SQL
        /// statement. Their ids follow one another in insertion order.
        /// </summary>
        private static void Questions(string table, string type, string c, int count)
        {
            string rows = string.Join(",", Enumerable.Range(0, count).Select(i => "('" + type + "','" + c + "','" + c + "')"));
            new BaseService().GetResult("insert into " + table + " (qustType, c, d) values " + rows);
        }

        [Fact]
        public void SubjectOneMockExamDrawsFortyTrueFalseThenSixtyChoiceQuestions()
        {
            // Questions 1 to 45 are type "001" and 46 to 115 are type "002". Class 1 is linked to
            // question 1 and class 2 to question 50.
            Questions("AExam_Tiku", "001", "0", 45);
            Questions("AExam_Tiku", "002", "x", 70);
            new BaseService().GetResult("insert into AExam_TikuClass_Tiku (ClassId, TikuId) values (1, 1), (2, 50)");
            Site.Request("api/ATikuClass1Api/Postaddfz");
            new ATikuClass1ApiController().Postaddfz(new TikuClassFz { SortId = "1", Fzks_percentage = "1" });
            new ATikuClass1ApiController().Postaddfz(new TikuClassFz { SortId = "2", Fzks_percentage = "1" });
            browser.SignIn(1, "1");
            List<TikuNumber> exam = ((UOjbectClass)((ViewResult)browser.Open(new QuestionController()).FZKS()).Model).tikunumberlist;
            // Of the 100 drawn, the first 40 come from ids up to 45 and the last 60 from later
            // ids. Each part includes its linked question, and none is marked isred.
            Assert.Equal(100, exam.Count);
            Assert.All(exam.Take(40), t => Assert.True(int.Parse(t.id) <= 45));
            Assert.All(exam.Skip(40), t => Assert.True(int.Parse(t.id) > 45));
            Assert.Contains(exam.Take(40), t => t.id == "1");
            Assert.Contains(exam.Skip(40), t => t.id == "50");
            Assert.All(exam, t => Assert.Equal("0", t.isred));
        }

        [Fact]
        public void SubjectFourMockExamDrawsTwentyTwentyTenAndMarksTheLastTen()
        {
            // Ids 1-25 are type "001", 26-50 are "002" and 51-75 are "003".
            Questions("AExam_Tikuks", "001", "0", 25);
            Questions("AExam_Tikuks", "002", "0", 25);
            Questions("AExam_Tikuks", "003", "0", 25);
            browser.SignIn(1, "4");
            List<TikuNumber> exam = ((UOjbectClass)((ViewResult)browser.Open(new QuestionController()).FZKS()).Model).tikunumberlist;
            Assert.Equal(50, exam.Count);
            // (id - 1) / 25 maps an id to its block 0, 1 or 2; for example id 26 gives 1. Each
            // part of 20, 20 and 10 must come from a single block.
            Assert.Equal(new[] { 1, 1, 1 }, new[] { exam.Take(20), exam.Skip(20).Take(20), exam.Skip(40) }.Select(part => part.Select(t => (int.Parse(t.id) - 1) / 25).Distinct().Count()));
            // Only the last ten, numbered 41 to 50, are marked isred "1".
            Assert.Equal(Enumerable.Range(41, 10).Select(n => n.ToString()), exam.Where(t => t.isred == "1").Select(t => t.number));
        }

        [Fact]
        public void ContactPageHasItsMessage()
        {
            browser.SignIn(1, "1");
            ViewResult contact = (ViewResult)browser.Open(new HomeController()).Contact();
            Assert.Equal("Your contact page.", (string)contact.ViewBag.Message);
        }
    }
}
