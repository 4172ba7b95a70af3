/*
 * Drives the lesson controller through upload, listing, filtering, course switching, opening
 * copies and the viewer and editor links, and each test builds its own TestApp and WebRoot, which
 * Dispose tears down. WebRoot supplies what a request needs without a web server. It points the
 * static copy folder into a temporary root and maps virtual paths into that root. It also carries
 * the Course cookie from one request to the next and hands each controller a wrapped context with
 * the posted form and in-memory files. Every controller call goes through Next and then Use, so
 * each action runs in its own request with the cookie left by the previous one.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using TELRANOR.Model.Models;
using TELRANOR.Web;
using TELRANOR.Web.Controllers;
using TELRANOR.Web.Controllers.Category;
using Xunit;
using File = System.IO.File;

namespace TELRANOR.Tests
{
    public class LessonTests : IDisposable
    {
        private readonly TestApp app = new TestApp();
        private readonly WebRoot web = new WebRoot();

        /// <summary>
        /// The web root goes first, so the static copy folder is put back and the temporary root
        /// removed before the app is disposed.
        /// </summary>
        public void Dispose()
        {
            web.Dispose();
            app.Dispose();
        }

        /// <summary>
        /// Next runs before Controller so the carried Course cookie is already on the new request;
        /// Use then swaps in the form, the files and the temporary MapPath.
        /// </summary>
        private LessonController Lesson(object form = null, params HttpPostedFileBase[] files)
        {
            return web.Use(app, web.Next(app).Controller<LessonController>(), form, files);
        }

        /// <summary>
        /// Posts a single file as a lesson of book type 1 with no avatar and returns only the
        /// message, which holds one line per refused file.
        /// </summary>
        private async Task<string> Upload(string name, int course, int typeLesson, string file)
        {
            var json = TestApp.Json(await Lesson(new { name, course, typebook = 1, typelesson = typeLesson, avatar = "" }, WebRoot.File(file)).UploadFiles());
            return (string)json["message"];
        }

        [Fact]
        public async Task Upload_with_thumbnail_then_list_filter_search_and_switch_course()
        {
            // Signing in sets the Course cookie, and the listings below expect the first course to
            // be the current one without naming it.
            var courses = await WebRoot.SignInWithCourses(app, "Ngữ văn 6", "Toán 6");
            // The avatar has to be a real PNG; the returned path is a name relative to the
            // Thumbnail folder.
            var avatar = (string)TestApp.Json(Lesson(null, WebRoot.File("bia.png", WebRoot.Png())).UploadAvatar())["path"];
            Assert.True(File.Exists(web.MapPath("~/Content/Thumbnail/" + avatar)));

            var json = TestApp.Json(await Lesson(new { name = "Bài 1", course = courses[0], typebook = 1, typelesson = 1, avatar },
                WebRoot.File("bai1.docx"), WebRoot.File("bai1.pptx"), WebRoot.File("cai-dat.exe")).UploadFiles());
            // For lesson type 1 only the .docx of the three files passes, so count is 1, while
            // data 0 marks the request as a whole as successful and the message joins one line per
            // refused file, each ending in <br>.
            Assert.Equal(0, (int)json["data"]);
            Assert.Equal(1, (int)json["count"]);
            Assert.Equal("Tập tin: bai1.pptx: Không thuộc định dạng cho phép tải lên <br>Tập tin: cai-dat.exe: Không thuộc định dạng cho phép tải lên <br>", (string)json["message"]);
            // Type 3 accepts the .pptx that type 1 refused and type 2 refuses a .png, so the
            // allowed extensions depend on the lesson type.
            await Upload("Bài giảng 1", courses[0], 3, "bai1.pptx");
            Assert.Equal("Tập tin: anh.png: Không thuộc định dạng cho phép tải lên <br>", await Upload("Ảnh", courses[0], 2, "anh.png"));

            // The newest lesson comes first; the name from the three-file post is stored with " 1"
            // appended, while the one-file post keeps its name as given.
            var index = (ViewResult)await Lesson().Index(1);
            var all = (List<FileBook>)index.ViewBag.DataLesson;
            Assert.Equal(new[] { "Bài giảng 1", "Bài 1 1" }, all.Select(x => x.Name));
            Assert.Equal(avatar, all[1].PreviewImage);
            // Uploads are stored under the Upload/Lesson folder, and Path is relative to it.
            Assert.True(File.Exists(web.MapPath("~/Content/Upload/Lesson/" + all[1].Path)));
            Assert.Equal("Kết nối tri thức với cuộc sống", ((TypeBook)index.ViewBag.NameBook).Name);
            // The type filter starts with an extra entry ahead of the real types.
            Assert.Equal("Tất cả", ((List<TypeLessonPlan>)index.ViewBag.TypeFilterData)[0].Name);

            // Type 3 narrows the list to the lecture; type 0 applies no type filter, and the
            // search "Bài 1" matches only "Bài 1 1", not "Bài giảng 1".
            var byType = (List<FileBook>)((PartialViewResult)Lesson().LoadLesson(1, 3, null)).ViewBag.DataLesson;
            Assert.Equal("Bài giảng 1", byType.Single().Name);
            var found = (List<FileBook>)((PartialViewResult)Lesson().LoadLesson(1, 0, "Bài 1")).ViewBag.DataLesson;
            Assert.Equal("Bài 1 1", found.Single().Name);

            // The second course has no lessons, so DataLesson is null rather than an empty list,
            // and the response rewrites the Course cookie that Next carries into later requests.
            var other = (PartialViewResult)Lesson().SetCourseFilter(courses[1], 1);
            Assert.Null(other.ViewBag.DataLesson);
            Assert.Equal(courses[1].ToString(), app.Context.Response.Cookies["Course"].Value);
        }

        [Fact]
        public async Task Open_copies_the_file_to_the_documents_folder_and_a_second_open_asks()
        {
            var courses = await WebRoot.SignInWithCourses(app, "Ngữ văn 6");
            await Upload("Bài 1", courses[0], 1, "bai1.docx");
            // The copy takes the same generated name as the stored upload, placed under
            // CopyFolder.
            var path = ((List<FileBook>)((ViewResult)await Lesson().Index(1)).ViewBag.DataLesson).Single().Path;
            var copy = Path.Combine(web.CopyFolder, path);

            // Process.Start(copy) comes after the copy; under Mono 6.8 it fails for a document (it never runs xdg-open)
            await Lesson().LoadFile(1, path);
            Assert.True(File.Exists(copy));

            // A second open finds the existing copy and answers with data 0 and isExist true
            // instead, returning the copy path, the stored name and the category for the question
            // to the user.
            var again = TestApp.Json(await Lesson().LoadFile(1, path));
            Assert.Equal(0, (int)again["data"]);
            Assert.True((bool)again["isExist"]);
            Assert.Equal(copy, (string)again["path"]);
            Assert.Equal(path, (string)again["name"]);
            Assert.Equal(1, (int)again["category"]);

            // After the copy is edited, reopening with true overwrites it from the upload, so its
            // length returns to the 300 zero bytes of WebRoot.File.
            File.WriteAllText(copy, "sửa trên máy");
            await Lesson().LoadFileAgain(1, path, copy, true);
            Assert.Equal(300, new FileInfo(copy).Length);

            // A copy path that does not exist gives data -1. The next call passes the stored
            // upload itself, which exists but lies outside the copy folder, and gets the same
            // message, so only copies can be reopened.
            var missing = TestApp.Json(await Lesson().LoadFileAgain(1, path, copy + ".x", false));
            Assert.Equal(-1, (int)missing["data"]);
            Assert.Equal("Không tồn tại tập tin này", (string)missing["message"]);
            Assert.Equal("Không tồn tại tập tin này", (string)TestApp.Json(await Lesson().LoadFileAgain(1, path, web.MapPath("~/Content/Upload/Lesson/" + path), false))["message"]);
            Assert.Equal(-1, (int)TestApp.Json(await Lesson().LoadFile(1, "khong-co.docx"))["data"]);
        }

        [Fact]
        public async Task View_in_the_browser_and_google_editor_links()
        {
            // The file is written straight into the upload folder, because these views need no
            // upload and no sign-in.
            Directory.CreateDirectory(web.MapPath("~/Content/Upload/Lesson/"));
            File.WriteAllText(web.MapPath("~/Content/Upload/Lesson/a.docx"), "x");

            // Both actions turn the stored name into a site-relative URL; LoadRichText gives null
            // for b.docx, which was never written.
            Assert.Equal("/Content/Upload/Lesson/a.docx", ((ViewResult)Lesson().ViewFilePage("a.docx")).ViewBag.FileData);
            Assert.Equal("/Content/Upload/Lesson/a.docx", ((PartialViewResult)Lesson().LoadRichText("a.docx")).ViewBag.DocumentUrl);
            Assert.Null(((PartialViewResult)Lesson().LoadRichText("b.docx")).ViewBag.DocumentUrl);
            // The given link reaches the view unchanged.
            Assert.Equal("https://docs.google.com/d/1", ((PartialViewResult)Lesson().LoadContentGoogle("https://docs.google.com/d/1")).ViewBag.EditorLink);

            // Without a stored link LinkExist is null; once employee 1 has a link, the editor view
            // is chosen and receives it.
            await WebRoot.SignInWithCourses(app);
            Assert.Null(((PartialViewResult)await Lesson().LoadEditorGoogle()).ViewBag.LinkExist);
            using (var db = app.Db())
            {
                db.Employees.Single(x => x.ID == 1).EditorLink = "https://docs.google.com/d/2";
                db.SaveChanges();
            }
            var editor = (PartialViewResult)await Lesson().LoadEditorGoogle();
            Assert.Equal("ContentEditorGoogle", editor.ViewName);
            Assert.Equal("https://docs.google.com/d/2", editor.ViewBag.EditorLink);
        }
    }

    /// <summary>A temporary web root for Server.MapPath and for the copies of opened files, and the posted form of a request.</summary>
    internal sealed class WebRoot : IDisposable
    {
        /// <summary>
        /// The static value in force before this instance, which Dispose puts back.
        /// </summary>
        private readonly string folderSave = FunctionHelper.folderSave;
        /// <summary>
        /// Guid format "N" gives 32 hex digits without hyphens, so each instance gets a folder no
        /// other test shares.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "telranor-web-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// folderSave is static, so until Dispose any code reading it in this process sees this
        /// root's Documents folder.
        /// </summary>
        public WebRoot()
        {
            FunctionHelper.folderSave = Path.Combine(Root, "Documents");
            Directory.CreateDirectory(FunctionHelper.folderSave);
        }

        /// <summary>The folder that LoadFile copies into (the code joins it with a Windows separator).</summary>
        public string CopyFolder
        {
            get { return FunctionHelper.folderSave + "\\GDVIETNAM"; }
        }

        /// <summary>
        /// Leading '~' and '/' are stripped because Path.Combine returns a rooted second argument
        /// unchanged; "~/Content/Thumbnail/a.png" becomes Root joined with
        /// "Content/Thumbnail/a.png".
        /// </summary>
        public string MapPath(string path)
        {
            return Path.Combine(Root, path.TrimStart('~', '/'));
        }

        /// <summary>Starts the next request, keeping the Course cookie (the last one set, else the one sent).</summary>
        public TestApp Next(TestApp app)
        {
            // Read before NewRequest replaces the context; a cookie set on the last response wins
            // over the one that request received, so after SetCourseFilter the new course travels
            // on.
            var sent = app.Context.Response.Cookies.AllKeys.Contains("Course") ? app.Context.Response.Cookies["Course"] : app.Context.Request.Cookies["Course"];
            app.NewRequest();
            // An empty cookie value is not carried over.
            if (sent != null && sent.Value != "") app.Context.Request.Cookies.Set(new HttpCookie("Course", sent.Value));
            return app;
        }

        /// <summary>Gives the controller this web root and the form fields and files of the current request.</summary>
        public T Use<T>(TestApp app, T controller, object form = null, params HttpPostedFileBase[] files) where T : Controller
        {
            var fields = new NameValueCollection();
            // Each public property of the anonymous form object becomes a field, and
            // Convert.ToString turns numbers into text and null into an empty string; a null form
            // gives no fields, because a plain object has no public properties and GetValue is
            // never reached.
            foreach (var p in (form ?? new object()).GetType().GetProperties()) fields[p.Name] = Convert.ToString(p.GetValue(form));
            var context = new Context(app.Context, this, fields, files);
            // The existing route data is kept; only the HTTP context is replaced.
            controller.ControllerContext = new ControllerContext(context, controller.ControllerContext.RouteData, controller);
            return controller;
        }

        public static HttpPostedFileBase File(string name, byte[] content = null)
        {
            // Without content the file holds 300 zero bytes, and the open tests rely on that
            // length to recognise an overwritten copy.
            return new PostedBytes(name, content ?? new byte[300]);
        }

        public static byte[] Png()
        {
            // A blank 40×30 bitmap encoded as PNG, for uploads whose bytes have to decode as an
            // image, which zero bytes would not.
            using (var bitmap = new Bitmap(40, 30))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>A course of the administrator, signed in afterwards: the sign-in sets the Course cookie.</summary>
        public static async Task<int[]> SignInWithCourses(TestApp app, params string[] names)
        {
            using (var db = app.Db())
            {
                var courses = names.Select(n => db.Courses.Add(new Course { Name = n, Active = true })).ToList();
                // The first save gives the courses their IDs before the admin is linked to them;
                // the second save stores the links.
                db.SaveChanges();
                var userId = db.Users.Single(x => x.UserName == TestApp.AdminUser).Id;
                foreach (var c in courses) db.UserCourses.Add(new UserCourse { UserId = userId, CourseId = c.ID });
                db.SaveChanges();
                // Sign-in runs on its own request to the sign-in URL; the IDs come back in the
                // order of the names, and with no names the admin signs in holding no courses.
                app.NewRequest("http://localhost/Account/SignIn");
                await app.Controller<AccountController>().SignIn(TestApp.AdminUser, TestApp.AdminPassword);
                return courses.Select(c => c.ID).ToArray();
            }
        }

        public void Dispose()
        {
            FunctionHelper.folderSave = folderSave;
            // A failed delete leaves the temporary folder behind instead of failing the test.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }

        /// <summary>
        /// Only Request and Server are replaced; all other members pass through to the real
        /// HttpContext.
        /// </summary>
        private sealed class Context : HttpContextWrapper
        {
            private readonly HttpRequestBase request;
            private readonly HttpServerUtilityBase server;

            public Context(HttpContext context, WebRoot root, NameValueCollection form, HttpPostedFileBase[] files) : base(context)
            {
                request = new Request(context.Request, form, new Files(files));
                server = new Server(root);
            }

            public override HttpRequestBase Request { get { return request; } }

            public override HttpServerUtilityBase Server { get { return server; } }
        }

        /// <summary>
        /// Only Form and Files are replaced; all other request data comes from the real request.
        /// </summary>
        private sealed class Request : HttpRequestWrapper
        {
            private readonly NameValueCollection form;
            private readonly HttpFileCollectionBase files;

            public Request(HttpRequest request, NameValueCollection form, HttpFileCollectionBase files) : base(request)
            {
                this.form = form;
                this.files = files;
            }

            public override NameValueCollection Form { get { return form; } }

            public override HttpFileCollectionBase Files { get { return files; } }
        }

        /// <summary>
        /// Only Count and the indexer are implemented, so files must be read by index, since the
        /// other HttpFileCollectionBase members are left to the base class.
        /// </summary>
        private sealed class Files : HttpFileCollectionBase
        {
            private readonly List<HttpPostedFileBase> files;

            public Files(IEnumerable<HttpPostedFileBase> files) { this.files = files.ToList(); }

            public override int Count { get { return files.Count; } }

            public override HttpPostedFileBase this[int index] { get { return files[index]; } }
        }

        private sealed class Server : HttpServerUtilityBase
        {
            private readonly WebRoot root;

            public Server(WebRoot root) { this.root = root; }

            /// <summary>
            /// Maps through the web root, so controllers save into and read from the temporary
            /// folder.
            /// </summary>
            public override string MapPath(string path) { return root.MapPath(path); }
        }

        private sealed class PostedBytes : HttpPostedFileBase
        {
            private readonly string name;
            private readonly byte[] content;

            public PostedBytes(string name, byte[] content)
            {
                this.name = name;
                this.content = content;
            }

            public override string FileName { get { return name; } }

            public override int ContentLength { get { return content.Length; } }

            /// <summary>
            /// Each read gets a new stream, so every reader starts at position 0 no matter who read
            /// before.
            /// </summary>
            public override Stream InputStream { get { return new MemoryStream(content); } }

            public override void SaveAs(string filename) { System.IO.File.WriteAllBytes(filename, content); }
        }
    }
}
