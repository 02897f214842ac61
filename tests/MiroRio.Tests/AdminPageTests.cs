/*
 * Tests the admin pages against a fresh database. The constructor deletes the database file before
 * each test. Each test first adds rows through the admin API controllers, called directly under a
 * context that Site.Request sets. It then opens the MVC controllers through a Browser and checks
 * what they save, show or return. The upload tests write real files under Site.Root and check the
 * paths and codes that come back.
 */
using System.IO;
using System.Linq;
using System.Web.Mvc;
using Angel.Models;
using MiroRio.Areas.Admin.Controllers;
using MiroRio.Controllers;
using MiroRio.ControllersApi.Admin;
using Xunit;

namespace MiroRio.Tests
{
    /// <summary>
    /// xUnit runs classes in one collection one after another, so tests that delete and refill the
    /// same database file never overlap.
    /// </summary>
    [Collection("database")]
    public class AdminPageTests
    {
        private readonly Browser browser = new Browser();

        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets an empty database and a
        /// Browser with an empty session.
        /// </summary>
        public AdminPageTests()
        {
            Site.NewDatabase();
        }

        [Fact]
        public void SettingsAreSavedReadBackAndReachTheLearnerPages()
        {
            // Removing the settings file means the values read back at the next steps can only
            // come from the save made in this test.
            File.Delete(Path.Combine(Site.DataDirectory, "Configs.xml"));
            // LogMonitor is posted as "on" and is read back as "true" in the assertion below.
            SystemModel posted = new SystemModel { AngelSystemName = "My bank", LogMonitor = "on", AngelVersion = "2", MaxFileUpload = "8", UploadFileType = "png", CopyRight = "c" };
            ViewResult saved = (ViewResult)browser.Open(new SystemSetingController()).Index(posted);
            Assert.Equal("修改成功！", (string)saved.ViewBag.Msg);

            // The cast of null to int? picks the Index overload that shows the settings, not the
            // one that saves a posted model.
            SystemModel shown = (SystemModel)((ViewResult)browser.Open(new SystemSetingController()).Index((int?)null)).Model;
            Assert.Equal(new[] { "My bank", "true", "2", "8", "png", "c" }, new[] { shown.AngelSystemName, shown.LogMonitor, shown.AngelVersion, shown.MaxFileUpload, shown.UploadFileType, shown.CopyRight });
            browser.SignIn(1, "1");
            Assert.Equal("My bank", (string)((ViewResult)browser.Open(new HomeController()).FZKS()).ViewBag.AngelSystemName);
        }

        [Fact]
        public void QuestionEditPageIsFilledFromTheDatabase()
        {
            // The API controllers are not opened through a Browser, so HttpContext.Current is set
            // first for them to run under.
            Site.Request("api/ATikuksClass1Api/Postadd");
            // The first category gets id 1, which the question's SortID refers to; Edit(1) then
            // opens the question added next.
            new ATikuksClass1ApiController().Postadd(new TikuksClass { SortName = "night", ViewFlag = "1", ParentID = "9", Sequence = "1" });
            new ATikuksApiController().Postadd(new Tiku { TRY_SUBJECT = "beam?", TRY_KEY = "A", a = "low", img = "/Upload/img/a.png", SortID = "1", qustType = "003" });

            EditOjbectClasstkks edit = (EditOjbectClasstkks)((ViewResult)browser.Open(new TikuksController()).Edit(1)).Model;
            Assert.Equal(new[] { "beam?", "A", "low", "/Upload/img/a.png", "1", "003" }, new[] { edit.tikus.TRY_SUBJECT, edit.tikus.TRY_KEY, edit.tikus.a, edit.tikus.img, edit.tikus.SortID, edit.tikus.qustType });
            Assert.Equal(new[] { "night" }, edit.Myselect.Select(i => i.Text));
        }

        [Fact]
        public void CategoryEditPageIsFilledFromTheDatabaseWithTopCategoriesToChoose()
        {
            // Category "safety" is a top category (ParentID 0) and gets id 1. "rain" gets id 2 and
            // sits under it, so Edit(2) opens the child, and only "safety" is offered in the
            // selection list.
            Site.Request("api/ATikuksClassApi/Postadd");
            new ATikuksClassApiController().Postadd(new TikuksClass { SortName = "safety", ViewFlag = "1", ParentID = "0", Sequence = "1" });
            new ATikuksClass1ApiController().Postadd(new TikuksClass { SortName = "rain", ViewFlag = "0", ParentID = "1", Sequence = "4", show = "s" });

            EditOjbectClass edit = (EditOjbectClass)((ViewResult)browser.Open(new TikuksClass1Controller()).Edit(2)).Model;
            Assert.Equal(new[] { "rain", "0", "1", "4", "s" }, new[] { edit.Tiku_class.SortName, edit.Tiku_class.ViewFlag, edit.Tiku_class.ParentID, edit.Tiku_class.Sequence, edit.Tiku_class.show });
            Assert.Equal(new[] { "safety" }, edit.Myselect.Select(i => i.Text));
        }

        /// <summary>
        /// Each upload uses its own Browser, so the request carries exactly one three-byte file.
        /// The delegate chooses which upload action runs on it.
        /// </summary>
        private uploadFile Upload(string name, System.Func<UploadController, JsonResult> action)
        {
            Browser sender = new Browser();
            sender.Upload(name, new byte[] { 1, 2, 3 });
            return (uploadFile)action(sender.Open(new UploadController())).Data;
        }

        [Fact]
        public void UploadsKeepTheirTypeAndTakeAFreeName()
        {
            // Emptying the Upload folder makes the first "a.png" keep its name, so the second one
            // is stored as "a_1.png".
            if (Directory.Exists(Path.Combine(Site.Root, "Upload")))
            {
                Directory.Delete(Path.Combine(Site.Root, "Upload"), true);
            }
            Assert.Equal("/Upload/img/a.png", Upload("a.png", u => u.ExportFile()).data.src);
            Assert.Equal("/Upload/img/a_1.png", Upload("a.png", u => u.ExportFile()).data.src);
            Assert.True(File.Exists(Path.Combine(Site.Root, "Upload", "img", "a_1.png")));
            Assert.Equal("/Upload/mp3/b.mp3", Upload("b.mp3", u => u.ExportFilevoice()).data.src);
            Assert.Equal("/Upload/mp4/c.mp4", Upload("c.mp4", u => u.ExportFilevideo()).data.src);

            // Each of these is refused with code -1: a text file sent as an image, an image sent
            // as voice, an mp3 sent as video, and an svg.
            Assert.Equal(-1, Upload("note.txt", u => u.ExportFile()).code);
            Assert.Equal(-1, Upload("a.png", u => u.ExportFilevoice()).code);
            Assert.Equal(-1, Upload("b.mp3", u => u.ExportFilevideo()).code);
            Assert.Equal(-1, Upload("x.svg", u => u.ExportFile()).code);
            // A request that carries no file gets -1 from each of the three upload actions.
            Assert.Equal(new[] { -1, -1, -1 }, new System.Func<UploadController, JsonResult>[] { u => u.ExportFile(), u => u.ExportFilevoice(), u => u.ExportFilevideo() }
                .Select(a => ((uploadFile)a(new Browser().Open(new UploadController())).Data).code));
        }
    }
}
