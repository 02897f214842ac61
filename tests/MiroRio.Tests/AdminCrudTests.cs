/*
 * Tests the admin CRUD API controllers for managers, members, the two subjects' categories, quotas
 * and questions, and the log lists, each on a new database. Each step sets up the request with
 * Site.Request, calls the controller method, and checks the "code", "count" or "data" of the JSON
 * reply. Where a list method reads its page and filters from the query string, the Get helper
 * passes both together. Link rows between questions and categories are read straight from the
 * tables through BaseService. The asserted ids depend on rows being numbered in insert order, with
 * numbers of deleted rows not given again.
 */
using System.Data;
using System.Linq;
using Angel.DAL;
using Angel.Models;
using MiroRio.Controllers;
using MiroRio.ControllersApi;
using MiroRio.ControllersApi.Admin;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MiroRio.Tests
{
    /// <summary>
    /// Tests in this collection run one at a time, because they share the database that Site
    /// manages.
    /// </summary>
    [Collection("database")]
    public class AdminCrudTests
    {
        public AdminCrudTests()
        {
            // Runs before every fact, so each test's ids start right after the seeded rows.
            Site.NewDatabase();
        }

        /// <summary>
        /// The query string has to match what call reads: list methods take no arguments and read
        /// page, limit and filters from the request set up here.
        /// </summary>
        private static JObject Get(string path, string query, System.Func<System.Net.Http.HttpResponseMessage> call)
        {
            Site.Request("api/" + path, query);
            return Site.Json(call());
        }

        private static int[] Ids(JObject list)
        {
            // The ids of the rows on the returned page, in the order the list gives them.
            return list["data"].Select(r => (int)r["id"]).ToArray();
        }

        /// <summary>
        /// The ids on pages 1 and 2 of a filtered list, one row a page.
        /// </summary>
        private static int[] TwoPages(string path, string filter, System.Func<System.Net.Http.HttpResponseMessage> call, string id = "id")
        {
            // For the filter "sex=男" this asks for "page=1&limit=1&sex=男" and then page=2, and
            // joins the two single ids; id names the key to read, such as "manageID" for the
            // manager list.
            return new[] { 1, 2 }.SelectMany(p => Get(path, "page=" + p + "&limit=1&" + filter, call)["data"].Select(r => (int)r[id])).ToArray();
        }

        private static int[] Links(string table, int tikuId)
        {
            // Reads the class links of one question directly, sorted by ClassId so that arrays
            // compare in a fixed order; an empty result means no links remain.
            DataTable dt = new BaseService().GetResult("select ClassId from " + table + " where TikuId=" + tikuId + " order by ClassId");
            return dt.Rows.Cast<DataRow>().Select(r => System.Convert.ToInt32(r[0])).ToArray();
        }

        [Fact]
        public void ManagersAreAddedOnlyWithMatchingPasswordsThenEditedFilteredAndDeleted()
        {
            AManagerApiController api = new AManagerApiController();
            Site.Request("api/AManagerApi/Postadd");
            // Mismatched passwords give code 1 and add nothing, so bob becomes id 2 after the
            // seeded admin (id 1), and carl becomes id 3.
            Assert.Equal(1, (int)Site.Json(api.Postadd(new AdminUser { ManageName = "bob", ManagePwd = "a", ReManagePwd = "b" }))["code"]);
            Assert.Equal(0, (int)Site.Json(api.Postadd(new AdminUser { ManageName = "bob", ManagePwd = "a", ReManagePwd = "a" }))["code"]);
            Assert.Equal(0, (int)Site.Json(api.Postadd(new AdminUser { ManageName = "carl", ManagePwd = "a", ReManagePwd = "a" }))["code"]);
            // The edit renames id 2 to "bobby" and sets the new password, which the sign-in below
            // must accept.
            Assert.Equal(0, (int)Site.Json(api.PostEdit(new AdminUser { ManageID = "2", ManageName = "bobby", ManagePwd = "new" }))["code"]);

            Site.Request("api/ALoginApi/Post");
            Assert.Equal(0, (int)Site.Json(new ALoginApiController().Post(new AdminLogin { username = "bobby", password = "new" }))["code"]);
            JObject found = Get("AManagerApi/list", "page=1&limit=10&manageName=bob", api.list);
            Assert.Equal(new[] { "bobby" }, found["data"].Select(r => (string)r["manageName"]));
            Site.Request("api/AManagerApi/Postadd");
            api.Postadd(new AdminUser { ManageName = "eve", ManagePwd = "a", ReManagePwd = "a" });
            // Eve becomes id 4. "a" matches admin (1) and carl (3) but not bobby or eve, so the
            // newest-first pages are 3 and then 1.
            Assert.Equal(new[] { 3, 1 }, TwoPages("AManagerApi/list", "manageName=a", api.list, "manageID"));
            Assert.Equal(2, (int)Get("AManagerApi/list", "page=1&limit=1&manageName=a", api.list)["count"]);

            Assert.Equal(0, (int)Get("AManagerApi/Delete", "id=3", () => api.Delete(3))["code"]);
            // The trailing comma in "1,2,4," still yields code 0; this also removes the seeded
            // admin, so the list ends empty.
            Assert.Equal(0, (int)Get("AManagerApi/batchDelete", "idsStr=1,2,4,", () => api.batchDelete("1,2,4,"))["code"]);
            Assert.Empty(Get("AManagerApi/list", "page=1&limit=10", api.list)["data"]);
        }

        [Fact]
        public void ManagerLogDeletesRemoveLogRowsAndLeaveQuestions()
        {
            Site.Request("api/ATikuApi/Postadd");
            new ATikuApiController().Postadd(new Tiku { TRY_SUBJECT = "q", TRY_KEY = "A", SortID = "1" });
            for (int i = 0; i < 3; i++)
            {
                Site.Request("api/ALoginApi/Post");
                // The three failed sign-ins make log rows 1 to 3, all with the name "admin".
                new ALoginApiController().Post(new AdminLogin { username = "admin", password = "x" });
            }
            AManagerLogApiController api = new AManagerLogApiController();
            Assert.Equal(0, (int)Get("AManagerLogApi/Delete", "id=1", () => api.Delete(1))["code"]);
            Assert.Equal(0, (int)Get("AManagerLogApi/batchDelete", "idsStr=2,", () => api.batchDelete("2,"))["code"]);
            Assert.Equal(new[] { 3 }, Ids(Get("AManagerLogApi/list", "page=1&limit=10&sortName=adm", api.list)));
            // Deleting log rows leaves the one question added above in place.
            Assert.Equal(1, (int)Get("ATikuApi/list", "page=1&limit=10", new ATikuApiController().list)["count"]);
        }

        [Fact]
        public void MembersAreAddedEditedFilteredAndDeleted()
        {
            AMemberApiController api = new AMemberApiController();
            Site.Request("api/AMemberApi/Postadd");
            // stu1 becomes id 1 (男) and stu2 id 2 (女); the edit below switches id 2 to 男 and sets
            // Remarks.
            api.Postadd(new MemberUser { UserName = "stu1", PassWord = "p", Sex = "男", Subject = "1", Expiration = "2099-01-01" });
            api.Postadd(new MemberUser { UserName = "stu2", PassWord = "p", Sex = "女", Subject = "4", Expiration = "2099-01-01" });
            Assert.Equal(0, (int)Site.Json(api.PostEdit(new MemberUser { ID = "2", PassWord = "p", Sex = "男", Subject = "4", Remarks = "edited" }))["code"]);

            JObject men = Get("AMemberApi/list", "page=1&limit=10&sex=男", api.list);
            // Both men are listed newest first, and the first row carries the edited remarks.
            Assert.Equal(new[] { 2, 1 }, Ids(men));
            Assert.Equal("edited", (string)men["data"][0]["remarks"]);
            Site.Request("api/AMemberApi/Postadd");
            api.Postadd(new MemberUser { UserName = "stu3", PassWord = "p", Sex = "女", Subject = "1", Expiration = "2099-01-01" });
            // stu3 is 女, so the two pages still hold ids 2 and then 1.
            Assert.Equal(new[] { 2, 1 }, TwoPages("AMemberApi/list", "sex=男", api.list));

            Assert.Equal(0, (int)Get("AMemberApi/Delete", "id=1", () => api.Delete(1))["code"]);
            // The second delete of id 1 finds no row and gives code 1.
            Assert.Equal(1, (int)Get("AMemberApi/Delete", "id=1", () => api.Delete(1))["code"]);
            Assert.Equal(0, (int)Get("AMemberApi/batchDelete", "idsStr=2,", () => api.batchDelete("2,"))["code"]);
        }

        [Fact]
        public void MemberCategoriesAreReplacedByThePostedTreeWithTheSigningAdmin()
        {
            Site.Request("api/ATikuClassApi/Postadd");
            new ATikuClassApiController().Postadd(new TikuClass { SortName = "top", ViewFlag = "1", ParentID = "0", Sequence = "1" });
            // The child added through ATikuClass1ApiController becomes id 2 under top category 1,
            // so listclasstree nests it as top's first child.
            new ATikuClass1ApiController().Postadd(new TikuClass { SortName = "child", ViewFlag = "1", ParentID = "1", Sequence = "1" });
            JObject tree = Get("AMemberApi/listclasstree", "subject=1", new AMemberApiController().listclasstree);
            Assert.Equal("child", (string)tree["data"][0]["children"][0]["title"]);

            for (int i = 0; i < 2; i++)
            {
                Site.Request("api/AMemberApi/Postaddrole");
                // The cookie is added after Site.Request, so it is in the request that Postaddrole
                // reads; its value 7 is expected as the AdminID of the saved rows.
                System.Web.HttpContext.Current.Request.Cookies.Add(new System.Web.HttpCookie("ManageId", "7"));
                TikuTree top = new TikuTree { id = "1", children = new System.Collections.Generic.List<TikuTree> { new TikuTree { id = "2" } } };
                new AMemberApiController().Postaddrole(new MemberRole { userid = "5", Subject = "1", data = new System.Collections.Generic.List<TikuTree> { top } });
            }
            DataTable roles = new BaseService().GetResult("select TikuClassid, AdminID from AExam_MemberRole where Userid=5 order by TikuClassid");
            // The tree is posted twice, yet only rows 1 and 2 remain, so each post replaces user
            // 5's earlier rows instead of adding more.
            Assert.Equal(new[] { "1|7", "2|7" }, roles.Rows.Cast<DataRow>().Select(r => r[0] + "|" + r[1]));
        }

        [Fact]
        public void MemberLoginLogIsListedAndDeleted()
        {
            Site.Request("Account/Login");
            foreach (string name in new[] { "stu0", "stu1", "zed" })
            {
                // The log rows are written directly through AccountController.AddMemberUserLog as
                // ids 1 (stu0), 2 (stu1) and 3 (zed); "stu" matches ids 1 and 2.
                new AccountController().AddMemberUserLog(new MemberUserLoginLog { UserID = 1, UserName = name, IsSucceed = "ok" }, new BaseService());
            }
            AMemberApiController api = new AMemberApiController();
            Assert.Equal(new[] { 2, 1 }, TwoPages("AMemberApi/Loglist", "sortName=stu", api.Loglist));
            Assert.Equal(0, (int)Get("AMemberApi/MemberLogdel", "id=1", () => api.MemberLogdel(1))["code"]);
            Assert.Equal(0, (int)Get("AMemberApi/MemberLogbatchdel", "idsStr=2,", () => api.MemberLogbatchdel("2,"))["code"]);
            // With no filter, only zed's row 3 is left after the two deletes.
            Assert.Equal(new[] { 3 }, Ids(Get("AMemberApi/Loglist", "page=1&limit=10", api.Loglist)));
        }

        [Fact]
        public void SubjectOneTopCategoriesAreAddedEditedListedAndDeleted()
        {
            ATikuClassApiController api = new ATikuClassApiController();
            Site.Request("api/ATikuClassApi/Postadd");
            api.Postadd(new TikuClass { SortName = "a", ViewFlag = "1", ParentID = "0", Sequence = "1", show = "x" });
            api.Postadd(new TikuClass { SortName = "b", ViewFlag = "1", ParentID = "0", Sequence = "2", show = "x" });
            api.Postadd(new TikuClass { SortName = "c", ViewFlag = "1", ParentID = "1", Sequence = "1", show = "x" });
            // c (id 3) has a non-zero parent and d (id 4) has show "z".
            api.Postadd(new TikuClass { SortName = "d", ViewFlag = "1", ParentID = "0", Sequence = "3", show = "z" });
            // c also has show "x" but is not on page 1, which is expected to be 2, so this list
            // holds only rows with ParentID 0.
            Assert.Equal(new[] { 2, 1 }, TwoPages("ATikuClassApi/list", "show=x", api.list));
            Assert.Equal(0, (int)Site.Json(api.PostEdit(new TikuClass { ID = "2", SortName = "bb", ViewFlag = "1", ParentID = "0", Sequence = "2", show = "y" }))["code"]);

            JObject list = Get("ATikuClassApi/list", "page=1&limit=10&show=y", api.list);
            Assert.Equal(new[] { 2 }, Ids(list));
            // getClassList is expected to give only c, the one row here with a non-zero parent.
            Assert.Equal(new[] { 3 }, Ids(Get("ATikuClassApi/getClassList", "", api.getClassList)));
            Assert.Equal(0, (int)Get("ATikuClassApi/Delete", "id=2", () => api.Delete(2))["code"]);
            Assert.Equal(0, (int)Get("ATikuClassApi/batchDelete", "idsStr=1,4,", () => api.batchDelete("1,4,"))["code"]);
            // c is never deleted, yet count is 0, because this list leaves out rows with a
            // non-zero parent.
            Assert.Equal(0, (int)Get("ATikuClassApi/list", "page=1&limit=10", api.list)["count"]);
        }

        [Fact]
        public void SubjectOneChildCategoriesAreAddedEditedListedAndDeleted()
        {
            ATikuClass1ApiController api = new ATikuClass1ApiController();
            Site.Request("api/ATikuClass1Api/Postadd");
            api.Postadd(new TikuClass { SortName = "a", ViewFlag = "1", ParentID = "9", Sequence = "1" });
            api.Postadd(new TikuClass { SortName = "b", ViewFlag = "1", ParentID = "9", Sequence = "2" });
            api.PostEdit(new TikuClass { ID = "1", SortName = "aa", ViewFlag = "1", ParentID = "9", Sequence = "1" });
            Assert.Equal(new[] { 1 }, Ids(Get("ATikuClass1Api/list", "page=1&limit=10&sortName=aa", api.list)));
            Assert.Equal(0, (int)Get("ATikuClass1Api/Delete", "id=1", () => api.Delete(1))["code"]);
            // The non-numeric "x" in the id list still gives code 0, and both rows end up deleted.
            Assert.Equal(0, (int)Get("ATikuClass1Api/batchDelete", "idsStr=2,x,", () => api.batchDelete("2,x,"))["code"]);
            Assert.Equal(0, (int)Get("ATikuClass1Api/list", "page=1&limit=10", api.list)["count"]);
            Site.Request("api/ATikuClass1Api/Postadd");
            foreach (string show in new[] { "s", "s", "z" })
            {
                // These three rows become ids 3, 4 and 5, since the numbers 1 and 2 are not given
                // again; ids 3 and 4 have show "s".
                api.Postadd(new TikuClass { SortName = "c", ViewFlag = "1", ParentID = "9", Sequence = "1", show = show });
            }
            Assert.Equal(new[] { 4, 3 }, TwoPages("ATikuClass1Api/list", "show=s", api.list));
        }

        [Fact]
        public void SubjectOneQuotasStayWithinOneHundred()
        {
            ATikuClass1ApiController api = new ATikuClass1ApiController();
            Site.Request("api/ATikuClass1Api/Postadd");
            api.Postadd(new TikuClass { SortName = "a", ViewFlag = "1", ParentID = "9", Sequence = "1" });
            api.Postadd(new TikuClass { SortName = "b", ViewFlag = "1", ParentID = "9", Sequence = "2" });
            // Quotas across the categories may sum to at most 100: 60 is taken, then 41 for sort 2
            // would make 101 and gives code 1.
            Assert.Equal(0, (int)Site.Json(api.Postaddfz(new TikuClassFz { SortId = "1", Fzks_percentage = "60" }))["code"]);
            Assert.Equal(1, (int)Site.Json(api.Postaddfz(new TikuClassFz { SortId = "2", Fzks_percentage = "41" }))["code"]);
            Assert.Equal(0, (int)Site.Json(api.Postaddfz(new TikuClassFz { SortId = "2", Fzks_percentage = "40" }))["code"]);
            // 40 for sort 2 makes 100; 61 for sort 1 would give 101, since sort 1's own old 60 is
            // not counted, and is refused.
            Assert.Equal(1, (int)Site.Json(api.Postaddfz(new TikuClassFz { SortId = "1", Fzks_percentage = "61" }))["code"]);
            // 10 replaces sort 1's 60, so fzlist shows 10 and 40.
            Assert.Equal(0, (int)Site.Json(api.Postaddfz(new TikuClassFz { SortId = "1", Fzks_percentage = "10" }))["code"]);
            JObject quotas = Get("ATikuClass1Api/fzlist", "", api.fzlist);
            Assert.Equal(new[] { 10, 40 }, quotas["data"].Select(r => (int)r["fzks_percentage"]));
        }

        [Fact]
        public void SubjectOneQuestionLinksFollowAddEditAndDelete()
        {
            ATikuApiController api = new ATikuApiController();
            Site.Request("api/ATikuApi/Postadd");
            // SortID "3,5" makes one link row per class for question 1.
            api.Postadd(new Tiku { TRY_SUBJECT = "red light", TRY_KEY = "B", a = "go", b = "stop", SortID = "3,5" });
            api.Postadd(new Tiku { TRY_SUBJECT = "sign", TRY_KEY = "A", a = "x", b = "y", SortID = "5" });
            Assert.Equal(new[] { 3, 5 }, Links("AExam_TikuClass_Tiku", 1));
            // The edit replaces question 1's links 3 and 5 with the single link 4.
            api.PostEdit(new Tiku { ID = "1", TRY_SUBJECT = "red light", TRY_KEY = "B", a = "go", b = "halt", SortID = "4" });
            Assert.Equal(new[] { 4 }, Links("AExam_TikuClass_Tiku", 1));

            // sortName filters on the subject text and show on the answer text; "halt" is found
            // only in question 1 after the edit.
            Assert.Equal(new[] { 1 }, Ids(Get("ATikuApi/list", "page=1&limit=10&sortName=red&show=halt", api.list)));
            Assert.Equal(0, (int)Get("ATikuApi/Delete", "id=1", () => api.Delete(1))["code"]);
            Assert.Empty(Links("AExam_TikuClass_Tiku", 1));
            Assert.Equal(0, (int)Get("ATikuApi/batchDelete", "idsStr=2,", () => api.batchDelete("2,"))["code"]);
            Assert.Empty(Links("AExam_TikuClass_Tiku", 2));

            Site.Request("api/ATikuApi/Postadd");
            // An empty SortID still adds question 3, with code 0; questions 4 ("p", class 5) and 5
            // ("q", class 5) follow.
            Assert.Equal(0, (int)Site.Json(api.Postadd(new Tiku { TRY_SUBJECT = "p", TRY_KEY = "A", SortID = "" }))["code"]);
            api.Postadd(new Tiku { TRY_SUBJECT = "p", TRY_KEY = "A", SortID = "5" });
            api.Postadd(new Tiku { TRY_SUBJECT = "q", TRY_KEY = "A", SortID = "5" });
            // SortID "x" gives code 0 and clears question 4's link to class 5 without adding any.
            Assert.Equal(0, (int)Site.Json(api.PostEdit(new Tiku { ID = "4", TRY_SUBJECT = "p", TRY_KEY = "A", SortID = "x" }))["code"]);
            Assert.Empty(Links("AExam_TikuClass_Tiku", 4));
            // "p" matches questions 3 and 4, listed newest first.
            Assert.Equal(new[] { 4, 3 }, TwoPages("ATikuApi/list", "sortName=p", api.list));
        }

        [Fact]
        public void SubjectFourTopCategoriesAreAddedEditedListedAndDeleted()
        {
            ATikuksClassApiController api = new ATikuksClassApiController();
            Site.Request("api/ATikuksClassApi/Postadd");
            api.Postadd(new TikuksClass { SortName = "a", ViewFlag = "1", ParentID = "0", Sequence = "1" });
            api.Postadd(new TikuksClass { SortName = "b", ViewFlag = "1", ParentID = "0", Sequence = "2" });
            api.PostEdit(new TikuksClass { ID = "2", SortName = "bb", ViewFlag = "1", ParentID = "0", Sequence = "2" });
            Assert.Equal(new[] { 2 }, Ids(Get("ATikuksClassApi/list", "page=1&limit=10&sortName=bb", api.list)));
            Assert.Equal(0, (int)Get("ATikuksClassApi/Delete", "id=2", () => api.Delete(2))["code"]);
            Assert.Equal(0, (int)Get("ATikuksClassApi/batchDelete", "idsStr=1,", () => api.batchDelete("1,"))["code"]);
            Assert.Equal(0, (int)Get("ATikuksClassApi/list", "page=1&limit=10", api.list)["count"]);
            Site.Request("api/ATikuksClassApi/Postadd");
            foreach (string show in new[] { "s", "s", "z" })
            {
                api.Postadd(new TikuksClass { SortName = "c", ViewFlag = "1", ParentID = "0", Sequence = "1", show = show });
            }
            // After ids 1 and 2 are deleted, the three rows become 3 to 5; show "s" matches 3 and
            // 4.
            Assert.Equal(new[] { 4, 3 }, TwoPages("ATikuksClassApi/list", "show=s", api.list));
        }

        [Fact]
        public void SubjectFourChildCategoriesAndQuotasStayWithinFifty()
        {
            ATikuksClass1ApiController api = new ATikuksClass1ApiController();
            Site.Request("api/ATikuksClass1Api/Postadd");
            api.Postadd(new TikuksClass { SortName = "a", ViewFlag = "1", ParentID = "9", Sequence = "1" });
            api.Postadd(new TikuksClass { SortName = "b", ViewFlag = "1", ParentID = "9", Sequence = "2" });
            api.PostEdit(new TikuksClass { ID = "1", SortName = "aa", ViewFlag = "1", ParentID = "9", Sequence = "1" });
            Assert.Equal(new[] { 1 }, Ids(Get("ATikuksClass1Api/list", "page=1&limit=10&sortName=aa", api.list)));
            // Both children of parent 9 are expected from getClassList, in id order.
            Assert.Equal(new[] { 1, 2 }, Ids(Get("ATikuksClass1Api/getClassList", "", api.getClassList)));

            // Subject four's quotas may sum to at most 50: 30 plus 21 is refused, while 30 plus 20
            // is accepted.
            Assert.Equal(0, (int)Site.Json(api.Postaddfz(new TikuksClassFz { SortId = "1", Fzks_percentage = "30" }))["code"]);
            Assert.Equal(1, (int)Site.Json(api.Postaddfz(new TikuksClassFz { SortId = "2", Fzks_percentage = "21" }))["code"]);
            Assert.Equal(0, (int)Site.Json(api.Postaddfz(new TikuksClassFz { SortId = "2", Fzks_percentage = "20" }))["code"]);
            // 31 for sort 1 plus 20 would be 51; the refusal message ends with the limit "50.",
            // and 30 stays, as fzlist shows.
            Assert.EndsWith("50.", (string)Site.Json(api.Postaddfz(new TikuksClassFz { SortId = "1", Fzks_percentage = "31" }))["msg"]);
            Assert.Equal(new[] { 30, 20 }, Get("ATikuksClass1Api/fzlist", "", api.fzlist)["data"].Select(r => (int)r["fzks_percentage"]));

            Assert.Equal(0, (int)Get("ATikuksClass1Api/Delete", "id=1", () => api.Delete(1))["code"]);
            Assert.Equal(0, (int)Get("ATikuksClass1Api/batchDelete", "idsStr=2,", () => api.batchDelete("2,"))["code"]);
            Site.Request("api/ATikuksClass1Api/Postadd");
            foreach (string show in new[] { "s", "s", "z" })
            {
                api.Postadd(new TikuksClass { SortName = "c", ViewFlag = "1", ParentID = "9", Sequence = "1", show = show });
            }
            // The ids are 3 to 5 after 1 and 2 are deleted, as in the subject-one test.
            Assert.Equal(new[] { 4, 3 }, TwoPages("ATikuksClass1Api/list", "show=s", api.list));
        }

        [Fact]
        public void SubjectFourQuestionLinksFollowAddEditAndDeleteAndFailuresAreLogged()
        {
            ATikuksApiController api = new ATikuksApiController();
            Site.Request("api/ATikuksApi/Postadd");
            // Subject four links go to AExam_TikuClass_Tikuks; question 1 has classes 3 and 5
            // until the edit below leaves only 4.
            api.Postadd(new Tiku { TRY_SUBJECT = "rain", TRY_KEY = "AB", a = "slow", SortID = "3,5" });
            api.Postadd(new Tiku { TRY_SUBJECT = "night", TRY_KEY = "A", a = "low beam", SortID = "5" });
            api.PostEdit(new Tiku { ID = "1", TRY_SUBJECT = "rain", TRY_KEY = "AB", a = "slower", SortID = "4" });
            Assert.Equal(new[] { 4 }, Links("AExam_TikuClass_Tikuks", 1));
            Assert.Equal(new[] { 1 }, Ids(Get("ATikuksApi/list", "page=1&limit=10&show=slower", api.list)));

            Assert.Equal(0, (int)Get("ATikuksApi/Delete", "id=1", () => api.Delete(1))["code"]);
            Assert.Empty(Links("AExam_TikuClass_Tikuks", 1));
            Assert.Equal(0, (int)Get("ATikuksApi/batchDelete", "idsStr=2,", () => api.batchDelete("2,"))["code"]);
            Assert.Empty(Links("AExam_TikuClass_Tikuks", 2));
            // As on SQL Server, the deleted last question's number is not given again.
            api.Postadd(new Tiku { TRY_SUBJECT = "fog", TRY_KEY = "A", a = "fog lamp", SortID = "6" });
            Assert.Equal(new[] { 6 }, Links("AExam_TikuClass_Tikuks", 3));
            // After an edit with SortID "7,x", the test expects question 3 to keep only its link
            // to class 6.
            api.PostEdit(new Tiku { ID = "3", TRY_SUBJECT = "fog", TRY_KEY = "A", SortID = "7,x" });
            Assert.Equal(new[] { 6 }, Links("AExam_TikuClass_Tikuks", 3));

            Site.Request("api/ATikuksApi/Postadd");
            // Adding without TRY_KEY and with SortID "x" gives code 1, and the newest log file is
            // expected to name the controller and action.
            Assert.Equal(1, (int)Site.Json(api.Postadd(new Tiku { TRY_SUBJECT = "bad", SortID = "x" }))["code"]);
            // Max picks the greatest file path in the Log folder under Site.DataDirectory.
            string log = System.IO.File.ReadAllText(System.IO.Directory.GetFiles(System.IO.Path.Combine(Site.DataDirectory, "Log")).Max());
            Assert.Contains("ATikuksApiController/Postadd", log);
            api.Postadd(new Tiku { TRY_SUBJECT = "fog", SortID = "6" });
            api.Postadd(new Tiku { TRY_SUBJECT = "ice", SortID = "6" });
            // The new "fog" question is expected to be 5, so the failed add has used number 4; the
            // pages hold 5 and then the older fog question, 3.
            Assert.Equal(new[] { 5, 3 }, TwoPages("ATikuksApi/list", "sortName=fog", api.list));
        }

        [Fact]
        public void DonationAndLoginApiAnswerAsWritten()
        {
            // Get1 is expected to report a count of 2 on the new database, and LoginApi's Post to
            // give code 0 for these credentials.
            Assert.Equal(2, (int)Get("ADonationApi/Get1", "", new ADonationApiController().Get1)["count"]);
            Site.Request("api/LoginApi/Post");
            Assert.Equal(0, (int)Site.Json(new LoginApiController().Post(new loginuser { username = "a", password = "b" }))["code"]);
        }
    }
}
