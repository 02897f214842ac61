/*
 * Gives MVC controllers a request context without a web server. Browser is itself the
 * HttpContextBase, and it owns one fake request, response, session and server for its lifetime.
 * Open hands that context to a controller. Controllers opened from the same Browser therefore
 * share the session and form values, so a drill started by one action is seen by the next. The
 * response keeps all text and bytes written to it, and End throws ResponseEnded to stop the action
 * the way ending a real response does.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace MiroRio.Tests
{
    /// <summary>
    /// The request an MVC controller sees: session, form, query string and a response that keeps
    /// what is written (End stops the request, as ASP.NET's does).
    /// </summary>
    public class Browser : HttpContextBase
    {
        /// <summary>
        /// Made once per Browser, so every controller opened from it sees the same state.
        /// </summary>
        private readonly FakeRequest request = new FakeRequest();
        private readonly FakeResponse response = new FakeResponse();
        private readonly FakeSession session = new FakeSession();
        private readonly FakeServer server = new FakeServer();

        public override HttpRequestBase Request { get { return request; } }
        public override HttpResponseBase Response { get { return response; } }
        public override HttpSessionStateBase Session { get { return session; } }
        public override HttpServerUtilityBase Server { get { return server; } }

        /// <summary>
        /// A file sent with the request (multipart form).
        /// </summary>
        public void Upload(string name, byte[] content)
        {
            // Files are appended in order and read back by index through Request.Files.
            request.Uploads.Add(new FakeFile { Name = name, Content = content });
        }
        public NameValueCollection Form { get { return request.Form; } }
        public NameValueCollection Query { get { return request.QueryString; } }
        public string Written { get { return response.Text.ToString(); } }
        public byte[] Bytes { get { return response.Bytes.ToArray(); } }

        /// <summary>
        /// Hands the controller this request, as MVC does before an action runs.
        /// </summary>
        public T Open<T>(T controller) where T : Controller
        {
            // Also resets HttpContext.Current, for code that reads the static context instead of
            // the controller's.
            Site.Request("");
            // Empty route data is enough for actions called directly or through the action
            // invoker.
            controller.ControllerContext = new ControllerContext(new RequestContext(this, new RouteData()), controller);
            return controller;
        }

        /// <summary>
        /// Sets the session keys a sign-in leaves; uid 1 gives uname "stu1".
        /// </summary>
        public void SignIn(int uid, string subject)
        {
            session["uid"] = uid;
            session["uname"] = "stu" + uid;
            session["subject"] = subject;
        }

        private class FakeRequest : HttpRequestBase
        {
            private readonly NameValueCollection form = new NameValueCollection();
            private readonly NameValueCollection query = new NameValueCollection();
            public readonly List<FakeFile> Uploads = new List<FakeFile>();
            /// <summary>
            /// A new wrapper is made on each read, but it shares the Uploads list, so later uploads
            /// show through it.
            /// </summary>
            public override HttpFileCollectionBase Files { get { return new FakeFiles(Uploads); } }
            public override NameValueCollection Form { get { return form; } }
            public override NameValueCollection QueryString { get { return query; } }
            /// <summary>
            /// Every request reports GET, whatever the action expects.
            /// </summary>
            public override string HttpMethod { get { return "GET"; } }
            /// <summary>
            /// Does nothing, so form and query values reach the actions without request validation.
            /// </summary>
            public override void ValidateInput() { }
        }

        private class FakeResponse : HttpResponseBase
        {
            public readonly StringBuilder Text = new StringBuilder();
            public readonly MemoryStream Bytes = new MemoryStream();
            public override string ContentType { get; set; }
            public override void Write(string s) { Text.Append(s); }
            public override void BinaryWrite(byte[] buffer) { Bytes.Write(buffer, 0, buffer.Length); }
            /// <summary>
            /// Clears both the text and the bytes, so output written before the clear is not kept.
            /// </summary>
            public override void ClearContent() { Text.Clear(); Bytes.SetLength(0); }
            /// <summary>
            /// Throwing here stops the action at the point it ends the response; tests catch
            /// ResponseEnded.
            /// </summary>
            public override void End() { throw new ResponseEnded(); }
        }

        private class FakeFiles : HttpFileCollectionBase
        {
            private readonly List<FakeFile> files;
            public FakeFiles(List<FakeFile> files) { this.files = files; }
            /// <summary>
            /// Only access by index is provided; an index past the end throws from the list.
            /// </summary>
            public override HttpPostedFileBase this[int index] { get { return files[index]; } }
        }

        private class FakeFile : HttpPostedFileBase
        {
            public string Name;
            public byte[] Content;
            public override string FileName { get { return Name; } }
            public override int ContentLength { get { return Content.Length; } }
            /// <summary>
            /// Writes the stored bytes to the path the controller chose, which creates a real file
            /// on disk.
            /// </summary>
            public override void SaveAs(string filename) { File.WriteAllBytes(filename, Content); }
        }

        /// <summary>
        /// Maps "~/" to the tests' site folder, bin/site.
        /// </summary>
        private class FakeServer : HttpServerUtilityBase
        {
            /// <summary>
            /// "~/Upload/img" becomes Root plus "Upload/img". TrimStart drops every leading '~' and
            /// '/' in any mix, and Root already ends with a separator.
            /// </summary>
            public override string MapPath(string path) { return Path.Combine(Site.Root, path.TrimStart('~', '/')); }
        }

        private class FakeSession : HttpSessionStateBase
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();
            public override object this[string name]
            {
                // A missing key gives null, which lets tests assert that no uid is in the session.
                get { object v; return values.TryGetValue(name, out v) ? v : null; }
                set { values[name] = value; }
            }
        }
    }

    /// <summary>
    /// Thrown by FakeResponse.End to end a request early.
    /// </summary>
    public class ResponseEnded : Exception
    {
    }
}
