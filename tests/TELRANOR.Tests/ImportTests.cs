/*
 * Tests ImportController.ImportData, which takes a posted zip of folders for course 1 and files
 * each entry into topics, lesson books or the library by its type. Zip builds archives in memory,
 * and each entry's content is its own path (or a PNG image for .png), so same-named files stay
 * distinguishable after import. Import posts one file through a fresh request and waits for the
 * async action with .Result.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;
using TELRANOR.Web.Controllers;
using Xunit;

namespace TELRANOR.Tests
{
    public class ImportTests : IDisposable
    {
        private readonly TestApp app = new TestApp();
        private readonly WebRoot web = new WebRoot();

        public ImportTests()
        {
            app.SignInAs(TestApp.AdminUser);
        }

        public void Dispose()
        {
            web.Dispose();
            app.Dispose();
        }

        private static byte[] Zip(params string[] names)
        {
            using (var zip = new ZipFile(Encoding.UTF8))
            using (var stream = new MemoryStream())
            {
                foreach (var name in names)
                    zip.AddEntry(name, name.EndsWith(".png") ? WebRoot.Png() : Encoding.UTF8.GetBytes(name));
                zip.Save(stream);
                return stream.ToArray();
            }
        }

        private Newtonsoft.Json.Linq.JObject Import(string fileName, byte[] content)
        {
            var controller = web.Use(app, web.Next(app).Controller<ImportController>(), new { course = 1 }, WebRoot.File(fileName, content));
            // .Result blocks until the action's task completes, so the test body stays
            // synchronous.
            return TestApp.Json(controller.ImportData().Result);
        }

        [Fact]
        public void Import_creates_the_missing_topics_and_sorts_each_file_by_its_type()
        {
            var json = Import("giao-an.zip", Zip(
                "Ngữ văn 6/Kết nối tri thức với cuộc sống/Bài 1.docx",
                "Ngữ văn 6/Kết nối tri thức với cuộc sống/Bài 1.pptx",
                "Ngữ văn 6/Bài 2/Đọc thơ.mp4",
                "Ngữ văn 6/Bài 2/Tranh.png",
                "Ngữ văn 6/Bài 2/Bài hát.mp3",
                "Ngữ văn 6/Bài 2/Sách.pdf",
                "Ngữ văn 6/Bài 2/Ghi chú.txt",
                "Ngữ văn 6/Bài 2/Cài đặt.exe"));

            Assert.True((bool)json["Status"]);
            // Seven of the eight entries are imported; the .exe is the one left out.
            Assert.Equal("Tải lên thành công 7 dòng dữ liệu.", (string)json["Message"]);
            // MessageErrorUpload lists every folder and file of the archive in order, numbering
            // top folders and indenting files, including the ones that were imported.
            Assert.Equal("1. Ngữ văn 6</br> - Kết nối tri thức với cuộc sống</br> &nbsp;&nbsp;&nbsp;Bài 1.docx</br> &nbsp;&nbsp;&nbsp;Bài 1.pptx</br> - Bài 2</br> "
                + "&nbsp;&nbsp;&nbsp;Đọc thơ.mp4</br> &nbsp;&nbsp;&nbsp;Tranh.png</br> &nbsp;&nbsp;&nbsp;Bài hát.mp3</br> &nbsp;&nbsp;&nbsp;Sách.pdf</br> &nbsp;&nbsp;&nbsp;Ghi chú.txt</br> &nbsp;&nbsp;&nbsp;Cài đặt.exe</br> ",
                (string)json["MessageErrorUpload"]);
            // Files extracted during import must not remain under ~/Temp.
            Assert.False(Directory.Exists(web.MapPath("~/Temp")) && Directory.EnumerateFileSystemEntries(web.MapPath("~/Temp")).Any());
            using (var db = app.Db())
            {
                var topics = db.Topics.ToList();
                // The missing topic "Bài 2" is created active, and "Sách tham khảo" is created
                // inactive to hold the PDF.
                Assert.Equal(new[] { "Bài 2:True", "Sách tham khảo:False" }, topics.Select(x => x.Name + ":" + x.Active));
                // Word: lesson plan "Kế hoạch bài dạy" (1), PowerPoint: "Bài giảng điện tử" (3), under the book type of the folder
                Assert.Equal(new[] { "Bài 1:1:1", "Bài 1:1:3" }, db.FileBooks.OrderBy(x => x.ID).ToList().Select(x => x.Name + ":" + x.TypeBookId + ":" + x.TypeLessonId));
                // video 1, image 2 (with a thumbnail), audio 3, PDF 4 (in the reference books), Excel and text 7; no program
                var library = db.FileLibraries.OrderBy(x => x.ID).ToList();
                // Topic ids are taken in creation order, matching the list above.
                var bai2 = topics[0].ID;
                var reference = topics[1].ID;
                Assert.Equal(new[] { "Đọc thơ:1:" + bai2, "Tranh:2:" + bai2, "Bài hát:3:" + bai2, "Sách:4:" + reference, "Ghi chú:7:" + bai2 },
                    library.Select(x => x.Name + ":" + x.TypeLibraryId + ":" + x.TopicId));
                // Only the image, the second library row, gets a thumbnail.
                Assert.True(File.Exists(web.MapPath("~/Content/Thumbnail/" + library[1].PreviewImage)));
                Assert.True(library.All(x => File.Exists(web.MapPath("~/Content/Upload/Library/" + x.Path))));
            }
            // files of the same name in two folders: each its own
            Import("trung-ten.zip", Zip("Ngữ văn 6/Bài 2/Ghi chú.txt", "Ngữ văn 6/Bài 3/Ghi chú.txt"));
            using (var db = app.Db())
                Assert.Equal("Ngữ văn 6/Bài 3/Ghi chú.txt", File.ReadAllText(web.MapPath("~/Content/Upload/Library/" + db.FileLibraries.OrderByDescending(x => x.ID).First().Path)));
        }

        [Fact]
        public void A_file_the_import_cannot_place_is_listed_but_not_imported_and_only_zips_are_taken()
        {
            var json = Import("tu-lieu.zip", Zip("Tư liệu/Sách tham khảo/Đề cương.docx"));

            Assert.True((bool)json["Status"]);
            // Status stays true even though the folder cannot be placed; nothing is created, and
            // the entry is still listed.
            Assert.Equal("Không có dữ liệu cần thiết để tải thêm.", (string)json["Message"]);
            Assert.Equal("1. Tư liệu</br> - Sách tham khảo</br> &nbsp;&nbsp;&nbsp;Đề cương.docx</br> ", (string)json["MessageErrorUpload"]);
            using (var db = app.Db())
            {
                Assert.Empty(db.FileBooks);
                Assert.Empty(db.Topics);
            }

            // Only the .zip extension is checked here, so ten zero bytes are enough to be refused.
            var wrong = Import("de-cuong.docx", new byte[10]);
            Assert.False((bool)wrong["Status"]);
            Assert.Equal("Sai định dạng tập tin. Tập tin tải lên phải thuộc dạng .zip.", (string)wrong["Message"]);
            // a file name that carries a folder
            Assert.Equal("Không có dữ liệu cần thiết để tải thêm.", (string)Import("Tư liệu/tu-lieu.zip", Zip("Tư liệu/Sách tham khảo/Đề cương.docx"))["Message"]);
        }
    }
}
