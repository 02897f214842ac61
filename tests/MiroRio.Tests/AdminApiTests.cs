/*
 * Tests the admin sign-in, admin list, menu tree and manager-log API controllers against a new
 * database for each test. Each step first calls Site.Request with the route and query string, then
 * calls the controller method directly and reads the reply through Site.Json. The log and paging
 * checks rely on the sign-in calls writing log rows in order, so the ids they assert are fixed.
 */
using System.Linq;
using Angel.Models;
using MiroRio.ControllersApi.Admin;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MiroRio.Tests
{
    /// <summary>
    /// Tests in the "database" collection run one at a time, because they share the one database
    /// that Site sets up.
    /// </summary>
    [Collection("database")]
    public class AdminApiTests
    {
        public AdminApiTests()
        {
            // xUnit makes a new instance for each fact, so every test starts with only the seeded
            // data; the seeded admin is id 1 and new rows are numbered from there.
            Site.NewDatabase();
        }

        [Fact]
        public void AdminSignInSetsCookieAndLogsBothAttempts()
        {
            // Site.Request comes before each controller call because the controllers read the
            // current request; the cookie is then checked on HttpContext.Current.Response.
            Site.Request("api/ALoginApi/Post");
            JObject ok = Site.Json(new ALoginApiController().Post(new AdminLogin { username = "admin", password = "admin123" }));
            Assert.Equal(0, (int)ok["code"]);
            Assert.Equal("1", System.Web.HttpContext.Current.Response.Cookies["ManageId"].Value);

            Site.Request("api/ALoginApi/Post");
            JObject wrong = Site.Json(new ALoginApiController().Post(new AdminLogin { username = "admin", password = "nope" }));
            Assert.Equal(1, (int)wrong["code"]);

            Site.Request("api/AManagerLogApi/list", "page=1&limit=10");
            JObject log = Site.Json(new AManagerLogApiController().list());
            // Both attempts are logged, newest first: the failed attempt's text comes before the
            // successful one's.
            Assert.Equal(2, (int)log["count"]);
            Assert.Equal(new[] { "登录失败!", "登录成功！" }, log["data"].Select(r => (string)r["isSucceed"]));
        }

        [Fact]
        public void AdminListShowsTheSeededAdmin()
        {
            Site.Request("api/ALoginApi/Get");
            JObject admins = Site.Json(new ALoginApiController().Get());
            Assert.Equal("admin", (string)admins["data"].Single()["manageName"]);
        }

        [Fact]
        public void MenuTreeNestsPagesUnderTheirGroups()
        {
            Site.Request("api/AMenuApi/navList");
            JObject menu = Site.Json(new AMenuApiController().navList());
            JToken system = menu["data"].First(m => (string)m["title"] == "系统管理");
            Assert.Contains(system["children"], c => (string)c["href"] == "/Admin/ManagerLog/Index");
        }

        [Fact]
        public void SecondPageSkipsTheFirstPageRowsOfTheFilteredList()
        {
            // The three failed sign-ins write log rows 1 (admin), 2 (admin) and 3 (zed); the
            // filter "adm" keeps rows 1 and 2.
            foreach (string name in new[] { "admin", "admin", "zed" })
            {
                Site.Request("api/ALoginApi/Post");
                new ALoginApiController().Post(new AdminLogin { username = name, password = "wrong" });
            }
            Site.Request("api/AManagerLogApi/list", "page=1&limit=1&sortName=adm");
            Assert.Equal(new[] { 2 }, Site.Json(new AManagerLogApiController().list())["data"].Select(r => (int)r["id"]));
            Site.Request("api/AManagerLogApi/list", "page=2&limit=1&sortName=adm");
            JObject page = Site.Json(new AManagerLogApiController().list());
            // With limit=1, page 1 holds row 2 and page 2 holds row 1, while count stays 2 because
            // it is the size of the filtered list, not of the page.
            Assert.Equal(2, (int)page["count"]);
            Assert.Equal(new[] { 1 }, page["data"].Select(r => (int)r["id"]));
        }
    }
}
