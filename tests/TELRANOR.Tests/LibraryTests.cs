/*
 * Checks the library controller's single and multiple uploads, listing by topic and type, search,
 * course switching, and opening files through local copies. It uses the same TestApp and WebRoot
 * setup as the lesson tests. Every call goes through Library, which starts a new request that
 * keeps the Course cookie set by sign-in or by SetCourseFilter.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using TELRANOR.Model.Models;
using TELRANOR.Web.Controllers;
using Xunit;
using File = System.IO.File;

namespace TELRANOR.Tests
{
    public class LibraryTests : IDisposable
    {
        private readonly TestApp app = new TestApp();
        private readonly WebRoot web = new WebRoot();

        public void Dispose()
        {
            web.Dispose();
            app.Dispose();
        }

        private LibraryController Library(object form = null, params HttpPostedFileBase[] files)
        {
            return web.Use(app, web.Next(app).Controller<LibraryController>(), form, files);
        }

        /// <summary>
        /// Inserts an active topic for the given course and returns its generated ID, for the
        /// uploads and filters to refer to.
        /// </summary>
        private int Topic(int course, string name)
        {
            using (var db = app.Db())
            {
                var topic = db.Topics.Add(new Topic { Name = name, CourseId = course, Active = true, CreateDate = DateTime.Now });
                db.SaveChanges();
                return topic.ID;
            }
        }

        [Fact]
        public async Task Upload_one_and_several_then_list_by_topic_and_type_search_and_switch_course()
        {
            var courses = await WebRoot.SignInWithCourses(app, "Ngữ văn 6", "Toán 6");
            var topic = Topic(courses[0], "Bài 1");
            // This avatar is a .jpg of zero bytes and is accepted as is; its name comes back under
            // the key Avatar.
            var avatar = (string)TestApp.Json(Library(null, WebRoot.File("bia.jpg")).UploadAvatar())["Avatar"];

            // Of the video, the document and the installer, only the .mp4 passes; the message uses
            // the key Notication.
            var one = TestApp.Json(await Library(new { name = "Đọc thơ", course = courses[0], topic, avatar }, WebRoot.File("doc.mp4"), WebRoot.File("bai.docx"), WebRoot.File("cai-dat.exe")).UploadFiles());
            Assert.Equal(1, (int)one["CountSuccess"]);
            Assert.Equal("Tập tin: bai.docx: Không thuộc định dạng cho phép tải lên <br>Tập tin: cai-dat.exe: Không thuộc định dạng cho phép tải lên <br>", (string)one["Notication"]);
            // Fields name_0 to name_4 pair with the files by position; the .exe is refused, so 4
            // of the 5 files succeed with Code 0.
            var several = TestApp.Json(await Library(new { course = courses[0], topic, name_0 = "Tranh", name_1 = "Bài hát", name_2 = "Sách", name_3 = "Ghi chú", name_4 = "Cài đặt" },
                WebRoot.File("tranh.png", WebRoot.Png()), WebRoot.File("hat.mp3"), WebRoot.File("sach.pdf"), WebRoot.File("ghi.txt"), WebRoot.File("cai-dat.exe")).UploadMultiFiles());
            Assert.Equal(0, (int)several["Code"]);
            Assert.Equal(4, (int)several["CountSuccess"]);

            var index = (ViewResult)Library().Index();
            var all = (List<FileLibrary>)index.ViewBag.DataLibrary;
            // Sorted by ID, the entries carry library types video 1, image 2, audio 3, PDF 4 and
            // text 7, and only the single-upload name gains " 1".
            Assert.Equal(new[] { "Đọc thơ 1:1", "Tranh:2", "Bài hát:3", "Sách:4", "Ghi chú:7" }, all.OrderBy(x => x.ID).Select(x => x.Name + ":" + x.TypeLibraryId));
            // The video keeps the posted avatar, the PNG gets a generated thumbnail in the
            // Thumbnail folder, and the audio has no preview.
            Assert.Equal(avatar, all.Single(x => x.TypeLibraryId == 1).PreviewImage);
            Assert.True(File.Exists(web.MapPath("~/Content/Thumbnail/" + all.Single(x => x.TypeLibraryId == 2).PreviewImage)));
            Assert.Null(all.Single(x => x.TypeLibraryId == 3).PreviewImage);
            Assert.Equal(new[] { "Tất cả", "Bài 1" }, ((List<Topic>)index.ViewBag.TopicFilterData).Select(x => x.Name));
            // Both filters start with an extra entry, which has ID 0 in the type filter.
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 7 }, ((List<TypeLibrary>)index.ViewBag.TypeLibraryFilterData).Select(x => x.ID));

            // A topic with type 2 gives only the image; topic 0 and type 0 apply no filter, so the
            // search "Sách" matches only the PDF.
            var images = (List<FileLibrary>)((PartialViewResult)Library().LoadLibrary(topic, 2, null)).ViewBag.DataLibrary;
            Assert.Equal("Tranh", images.Single().Name);
            var found = (List<FileLibrary>)((PartialViewResult)Library().LoadLibrary(0, 0, "Sách")).ViewBag.DataLibrary;
            Assert.Equal("Sách", found.Single().Name);

            // The second course gets its own topic, SetCourseFilter rebuilds the topic list for
            // it, and the next listing falls in that course, which has no files, so it gives null.
            Topic(courses[1], "Hình học");
            var combo = (PartialViewResult)Library().SetCourseFilter(courses[1]);
            Assert.Equal(new[] { "Tất cả", "Hình học" }, ((List<Topic>)combo.ViewBag.TopicFilterData).Select(x => x.Name));
            Assert.Null(((PartialViewResult)Library().LoadLibrary(0, 0, null)).ViewBag.DataLibrary);
        }

        [Fact]
        public async Task Open_copies_the_file_a_second_open_asks_and_only_copies_are_opened_again()
        {
            var courses = await WebRoot.SignInWithCourses(app, "Ngữ văn 6");
            // Topic 0 uploads the file with no topic.
            await Library(new { name = "Sách", course = courses[0], topic = 0, avatar = "" }, WebRoot.File("sach.pdf")).UploadFiles();
            var path = ((List<FileLibrary>)((ViewResult)Library().Index()).ViewBag.DataLibrary).Single().Path;
            var copy = Path.Combine(web.CopyFolder, path);

            // The library passes category 3 to the open calls and gets it back on the second open.
            await Library().LoadFile(3, path);
            Assert.True(File.Exists(copy));
            var again = TestApp.Json(await Library().LoadFile(3, path));
            Assert.True((bool)again["ExistFile"]);
            Assert.Equal(copy, (string)again["PathExist"]);
            Assert.Equal(3, (int)again["Category"]);

            // Reopening the copy does not give the missing-file message, but a path outside the
            // copy folder does, with Code -1.
            Assert.NotEqual("Không tồn tại tập tin này", (string)TestApp.Json(await Library().LoadFileAgain(3, path, copy, false))["Notication"]);
            var missing = TestApp.Json(await Library().LoadFileAgain(3, path, "/etc/hostname", false));
            Assert.Equal(-1, (int)missing["Code"]);
            Assert.Equal("Không tồn tại tập tin này", (string)missing["Notication"]);
            // An unknown stored name gets a different message from an unknown copy.
            Assert.Equal("Chưa tìm thấy tập tin này", (string)TestApp.Json(await Library().LoadFile(3, "khong-co.pdf"))["Notication"]);
        }
    }
}
