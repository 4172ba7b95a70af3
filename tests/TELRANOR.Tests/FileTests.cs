/*
 * Tests FileController upload, edit, deactivation and deletion as the admin user, with WebRoot
 * providing a web root where uploaded files really land under ~/Content. Files() gives a
 * controller for a fresh request, built from an anonymous form object and any posted files. Upload
 * first stores a thumbnail through UploadAvatar, then posts the document with that thumbnail's
 * path, and returns the newest grid row.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using TELRANOR.Web.Controllers;
using TELRANOR.Web.Models;
using Xunit;
using File = System.IO.File;

namespace TELRANOR.Tests
{
    public class FileTests : IDisposable
    {
        private readonly TestApp app = new TestApp();
        private readonly WebRoot web = new WebRoot();

        public FileTests()
        {
            app.SignInAs(TestApp.AdminUser);
        }

        public void Dispose()
        {
            web.Dispose();
            app.Dispose();
        }

        private FileController Files(object form = null, params HttpPostedFileBase[] files)
        {
            // Each call goes through web.Next so every action runs as its own request with its own
            // form and files.
            return web.Use(app, web.Next(app).Controller<FileController>(), form, files);
        }

        private List<FileViewModel> Grid(ActionResult result)
        {
            return ((IEnumerable<FileViewModel>)((PartialViewResult)result).Model).ToList();
        }

        private FileViewModel Upload(int category, string file)
        {
            var avatar = (string)TestApp.Json(Files(null, WebRoot.File("bia.png")).UploadAvatar())["Path"];
            var json = TestApp.Json(Files(new { name = "Tài liệu", author = "Nguyễn Văn A", course = 1, topic = 2, link = "https://example.org/a",
                description = "Ghi chú", category, avatar }, WebRoot.File(file)).UploadFiles());
            // "So" counts the files saved from the post.
            Assert.Equal(1, (int)json["So"]);
            return Grid(Files().GridFilePartial(true)).Last();
        }

        [Fact]
        public void Upload_with_thumbnail_lists_it_and_lesson_plan_templates_take_PowerPoint_only()
        {
            var file = Upload(0, "tai-lieu.pdf");
            Assert.Equal("Tài liệu", file.Name);
            Assert.Equal("Nguyễn Văn A", file.Author);
            // The grid row holds the link in Description and the note in ApproveBy, and these
            // assertions pin that mapping.
            Assert.Equal("https://example.org/a", file.Description);
            Assert.Equal("Ghi chú", file.ApproveBy);
            // A PDF in category 0 is stored as library type 7.
            Assert.Equal(7, file.TypeLibraryId);
            Assert.True(File.Exists(web.MapPath("~/Content/Upload/Document/" + file.Path)));
            Assert.True(File.Exists(web.MapPath("~/Content/Thumbnail/" + file.PreviewImage)));

            var json = TestApp.Json(Files(new { name = "Mẫu", course = 1, topic = 2, category = 2, avatar = "" }, WebRoot.File("mau.docx"), WebRoot.File("mau.pptx")).UploadFiles());
            // Category 2 accepts PowerPoint only, so the .docx is reported in "Pesan" while the
            // .pptx is still saved, and So is 1.
            Assert.Equal("Tập tin: mau.docx: Không thuộc định dạng powerpoint cho mẫu giáo án <br>", (string)json["Pesan"]);
            Assert.Equal(1, (int)json["So"]);
            // A note of 256 characters is refused; 255 is the limit.
            Assert.Equal("Độ dài ghi chú vượt 255 ký tự", (string)TestApp.Json(Files(new { description = new string('x', 256) }).UploadFiles())["Pesan"]);
            json = TestApp.Json(Files(new { name = "Cài đặt", course = 1, topic = 2, category = 0, avatar = "" }, WebRoot.File("cai-dat.exe")).UploadFiles());
            Assert.Equal("Tập tin: cai-dat.exe: Không thuộc định dạng cho phép tải lên <br>", (string)json["Pesan"]);
            // The refused .exe adds nothing, leaving the PDF and the PowerPoint.
            Assert.Equal(2, Grid(Files().GridFilePartial(true)).Count);
        }

        [Fact]
        public async Task Edit_moves_the_file_when_its_category_changes()
        {
            var file = Upload(0, "tai-lieu.pdf");
            // Changing the category from 0 to 2 moves the stored file from the Document folder to
            // the Template folder; "-1" as the avatar keeps the thumbnail.
            var json = TestApp.Json(await Files(new { }).UpdateData(file.ID, "Tài liệu mới", "Trần B", 3, 4, "https://example.org/b", "Ghi chú mới", 2, "-1"));
            Assert.Equal("Cập nhật thành công", (string)json["Pesan"]);

            var edited = Grid(Files().GridFilePartial(true)).Single();
            Assert.Equal(new object[] { "Tài liệu mới", "Trần B", 3, 4, "https://example.org/b", "Ghi chú mới", 2, file.PreviewImage },
                new object[] { edited.Name, edited.Author, edited.CourseId, edited.TopicId, edited.Description, edited.ApproveBy, edited.Category, edited.PreviewImage });
            Assert.False(File.Exists(web.MapPath("~/Content/Upload/Document/" + file.Path)));
            Assert.True(File.Exists(web.MapPath("~/Content/Upload/Template/" + file.Path)));
            // no avatar keeps the thumbnail; one given as its address is stored by its name
            Assert.Equal("Cập nhật thành công", (string)TestApp.Json(await Files().UpdateData(file.ID, "Tài liệu mới", "Trần B", 3, 4, "", "", 2, null))["Pesan"]);
            var avatar = (string)TestApp.Json(Files(null, WebRoot.File("bia.png")).UploadAvatar())["Path"];
            // The thumbnail is given as its full /Content/Thumbnail/ address, yet only the file
            // name is stored.
            await Files().UpdateData(file.ID, "Tài liệu mới", "Trần B", 3, 4, "", "", 2, "/Content/Thumbnail/" + avatar);
            Assert.Equal(avatar, Grid(Files().GridFilePartial(true)).Single().PreviewImage);
            // An unknown id is reported in "Pesan" rather than throwing.
            Assert.Equal("Không tồn tại thông tin tài liệu", (string)TestApp.Json(await Files().UpdateData(99, "x", "", 1, 1, "", "", 0, "-1"))["Pesan"]);
        }

        [Fact]
        public void Deactivate_reactivate_and_delete_with_its_files()
        {
            var file = Upload(0, "tai-lieu.pdf");

            // Delete here only deactivates, so the record moves to the inactive grid, and
            // ActiveData moves it back.
            Assert.Empty(Grid(Files().EditModesDeletePartial(new FileViewModel { ID = file.ID }, true)));
            Assert.Equal(file.ID, Grid(Files().GridFilePartial(false)).Single().ID);
            Assert.Empty(Grid(Files().ActiveData(file.ID, false)));
            Assert.Single(Grid(Files().GridFilePartial(true)));

            // RemoveData deletes the record, the stored document and its thumbnail; a second call
            // reports the missing record through EditError.
            Assert.Empty(Grid(Files().RemoveData(file.ID, file.Path, file.Category, true)));
            Assert.False(File.Exists(web.MapPath("~/Content/Upload/Document/" + file.Path)));
            Assert.False(File.Exists(web.MapPath("~/Content/Thumbnail/" + file.PreviewImage)));
            var missing = (PartialViewResult)Files().RemoveData(file.ID, file.Path, file.Category, true);
            Assert.Equal("Không tồn tại dữ liệu này", missing.ViewData["EditError"]);
            // only the name of the path counts
            var second = Upload(0, "tai-lieu.pdf");
            // The path is passed with its folder prefix and still removes the stored file.
            Files().RemoveData(second.ID, "/Content/Upload/Document/" + second.Path, second.Category, true);
            Assert.False(File.Exists(web.MapPath("~/Content/Upload/Document/" + second.Path)));
        }
    }
}
