/*
 * Serves the admin pages for uploaded library files: a grid filtered by an active flag, course and
 * topic dropdown partials, and JSON endpoints that upload, edit, delete and activate files.
 * Uploaded files are saved under ~/Content/Upload/ in a subfolder picked by
 * FunctionHelper.nameFolder[category], and preview images are saved under ~/Content/Thumbnail/.
 * The database row keeps only the generated file name, so the category is needed to find the file
 * again. UploadAvatar returns a saved thumbnail name in Path, and UploadFiles and UpdateData store
 * the file-name part of their avatar value as PreviewImage. Grid actions end by rerendering
 * GridFilePartial and pass any error through ViewData["EditError"].
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using AutoMapper;
using TELRANOR.Model.Models;
using TELRANOR.Service;
using TELRANOR.Web.Infrastructure.Extensions;
using TELRANOR.Web.Models;
using File = TELRANOR.Model.Models.File;
using System.Web;

namespace TELRANOR.Web.Controllers
{
    /// <summary>
    /// The constructor receives all the services, and the controller keeps no other state, so each
    /// request works only from those services and the request data.
    /// </summary>
    public class FileController : Controller
    {
        //
        // GET: /File/

        #region Initialize
        private IFileService _fileService;
        private ICourseService _courseService;
        private ITopicService _topicService;
        private readonly IMapper _mapper;
        public FileController(IFileService fileService, ICourseService courseService, ITopicService topicService, IMapper mapper)
        {
            this._fileService = fileService;
            this._courseService = courseService;
            this._topicService = topicService;
            this._mapper = mapper;
        }
        #endregion

        [Session]
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "File";
            return View();
        }
        /// <summary>
        /// Loads the files whose active flag matches active and maps them to FileViewModel with
        /// AutoMapper. Active courses and topics go into ViewBag as lists for the grid's choices.
        /// On any exception the partial is rendered with no model and the message in
        /// ViewData["EditError"]. The grid actions below return through this method, so an
        /// EditError they set before calling it is kept unless this method catches its own
        /// exception and overwrites it.
        /// </summary>
        [Authorize]
        public ActionResult GridFilePartial(bool active)
        {
            try
            {
                var fileModels = _fileService.GetAllByActive(active);
                var courseModels = _courseService.GetAllByActive(true);
                var topicModels = _topicService.GetAllByActive(true);
                // ToList runs the enumeration here, inside the try, so a failure while reading is
                // caught by the catch below.
                ViewBag.Course = courseModels.ToList();
                ViewBag.Topic = topicModels.ToList();
                IEnumerable<FileViewModel> fileVM = _mapper.Map<IEnumerable<File>, IEnumerable<FileViewModel>>(fileModels);

                return PartialView("GridFilePartial", fileVM);
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return PartialView("GridFilePartial");
            }
        }

        /// <summary>
        /// Renders the course dropdown with every active course. On failure the partial gets no
        /// model and the exception is dropped.
        /// </summary>
        [Authorize]
        public ActionResult ComboboxCoursePartital()
        {
            try
            {
                var courseModels = _courseService.GetAllByActive(true);
                return PartialView("ComboboxCoursePartital", courseModels.ToList());
            }
            catch (Exception ex)
            {
                return PartialView("ComboboxCoursePartital");
            }
        }
        /// <summary>
        /// Lists the topics of the given course id for the topic dropdown. On failure the partial
        /// is rendered with no model.
        /// </summary>
        [Authorize]
        public ActionResult ComboboxTopicPartital(int course)
        {
            try
            {
                var topicModels = _topicService.GetByCourse(course);
                return PartialView("ComboboxTopicPartital", topicModels.ToList());
            }
            catch (Exception ex)
            {
                return PartialView("ComboboxTopicPartital");
            }
        }
        /// <summary>
        /// Uses the same data as ComboboxCoursePartital but renders the edit form's partial view.
        /// </summary>
        [Authorize]
        public ActionResult ComboboxCourseEditPartital()
        {
            try
            {
                var courseModels = _courseService.GetAllByActive(true);
                return PartialView("ComboboxCourseEditPartital", courseModels.ToList());
            }
            catch (Exception ex)
            {
                return PartialView("ComboboxCourseEditPartital");
            }
        }
        /// <summary>
        /// Uses the same data as ComboboxTopicPartital but renders the edit form's partial view.
        /// </summary>
        [Authorize]
        public ActionResult ComboboxTopicEditPartital(int course)
        {
            try
            {
                var topicModels = _topicService.GetByCourse(course);
                return PartialView("ComboboxTopicEditPartital", topicModels.ToList());
            }
            catch (Exception ex)
            {
                return PartialView("ComboboxTopicEditPartital");
            }
        }

        #region Handler Button
        /// <summary>
        /// Reads the form fields and every posted file, saves each acceptable file to disk and adds
        /// one File row for it. Problems with single files are collected in er as HTML lines. The
        /// JSON result has Status 0 and So set to the number of rows added when at least one file
        /// succeeded, and Status -1 otherwise. The category, course and topic fields must parse as
        /// int; a missing or non-numeric value throws and is reported as the exception message.
        /// </summary>
        [Authorize]
        public ActionResult UploadFiles()
        {
            try
            {
                var name = Request.Form["name"];
                var course = Request.Form["course"];
                var topic = Request.Form["topic"];
                var link = Request.Form["link"];
                var description = Request.Form["description"];
                var category = Request.Form["category"];
                var author = Request.Form["author"];
                var avatar = Request.Form["avatar"];
                // count holds the number of rows added so far. er builds up one message per
                // rejected file, each ending in <br>.
                var count = 0;
                var er = "";
                // A description over 255 characters rejects the whole request before any file is
                // touched. A null description skips this check.
                if (description != null && description.Length > 255)
                {
                    return Json(new { Status = -1, Pesan = "Độ dài ghi chú vượt 255 ký tự" },
                        JsonRequestBehavior.AllowGet);
                }
                var fileData = Request.Files;
                // With no posted files the else branch below returns Status -1 and So 0.
                if (fileData.Count > 0)
                {
                    // Extensions are compared after ToLower, so ".JPG" matches ".jpg". A file
                    // whose extension is in none of the four lists is skipped.
                    string[] typeImage = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };
                    string[] typeVideo = { ".avi", ".flv", ".wmv", ".mov", ".mp4", ".mpeg", ".divx", ".3gp" };
                    // loại giáo án
                    string[] typePowerpoint = { ".pptx", ".pptm", ".ppt", ".potx", ".potm", ".pot", ".ppsx", ".ppsm", ".pps" };
                    // tài liệu: Word, Excel, PDF và âm thanh
                    string[] typeDocument = { ".doc", ".docx", ".xls", ".xlsm", ".xlsx", ".xlt", ".xltm", ".xltx", ".xla", ".xll", ".xlm", ".pdf", ".mp3", ".wma", ".wav", ".flac", ".aac", ".ogg", ".aiff" };

                    for (var i = 0; i < fileData.Count; i++)
                    {
                        var n = name;
                        // With several files, each row gets the base name plus a 1-based position.
                        // For example, name "Lesson" with three files gives "Lesson 1", "Lesson 2"
                        // and "Lesson 3". A single file keeps the name unchanged. The number
                        // follows the position in Request.Files, so a skipped file still uses up
                        // its number.
                        if (fileData.Count > 1)
                        {
                            n = name + " " + (i + 1);
                        }
                        var p = fileData[i];
                        var pName = p.FileName;
                        var pSize = p.ContentLength;
                        // pType starts as File and is changed below only for image or video
                        // extensions, so PowerPoint and document files stay File.
                        var pType = (int)FunctionHelper.TypeLibrary.File;
                        var pf = Path.GetExtension(p.FileName);
                        // The disk name is a prefix, a number from 0 to 999, "-", a new GUID and
                        // the original extension, for example "fileVELMELIN42-<guid>.pdf". The
                        // GUID keeps names apart between uploads, and the user's own file name is
                        // never used on disk.
                        int randomNumber = new Random().Next(0, 1000);
                        string fileName = "fileVELMELIN" + randomNumber + "-" + Guid.NewGuid() + pf;

                        // For the TeacherPowerpoint category only PowerPoint extensions are
                        // accepted. Any other file is skipped with a message and is not saved.
                        if (int.Parse(category) == (int)FunctionHelper.Category.TeacherPowerpoint &&
                              Array.IndexOf(typePowerpoint, Path.GetExtension(p.FileName).ToLower()) == -1  
                            )
                        {
                            er = er + "Tập tin: " + pName + ": Không thuộc định dạng powerpoint cho mẫu giáo án <br>";
                            continue;
                        }
                        if (Array.IndexOf(typeImage, Path.GetExtension(p.FileName).ToLower()) == -1 &&
                            Array.IndexOf(typeVideo, Path.GetExtension(p.FileName).ToLower()) == -1 &&
                            Array.IndexOf(typePowerpoint, Path.GetExtension(p.FileName).ToLower()) == -1 &&
                            Array.IndexOf(typeDocument, Path.GetExtension(p.FileName).ToLower()) == -1)
                        {
                            er = er + "Tập tin: " + pName + ": Không thuộc định dạng cho phép tải lên <br>";
                            continue;
                        }

                        if (Array.IndexOf(typeImage, Path.GetExtension(p.FileName).ToLower()) != -1)
                        {
                            pType = (int)FunctionHelper.TypeLibrary.Image;
                        }
                        else if (Array.IndexOf(typeVideo, Path.GetExtension(p.FileName).ToLower()) != -1)
                        {
                            pType = (int)FunctionHelper.TypeLibrary.Video;
                        }

                        #region Thêm vào dtb và tải file lên
                            // The subfolder comes from FunctionHelper.nameFolder indexed by the
                            // parsed category. If that lookup throws, the whole request ends in
                            // the catch, and files handled earlier in the loop stay saved and
                            // added.
                            string path = Server.MapPath("~/Content/Upload/" + FunctionHelper.nameFolder[int.Parse(category)] + "/");
                            if (!Directory.Exists(path))
                            {
                                Directory.CreateDirectory(path);
                            }
                            var pathFile = Path.Combine(Server.MapPath("~/Content/Upload/" + FunctionHelper.nameFolder[int.Parse(category)] + "/"), fileName);
                            // The file is saved before its row is added. A failed Add records its
                            // Notication in er and does not remove the saved file.
                            p.SaveAs(pathFile);
                            // Path holds only the generated name. Later lookups, as in UpdateData
                            // and RemoveData, build the folder from the category.
                            var mFile = new File
                            {
                                Name = n,
                                Author=author,
                                Size = pSize,
                                TypeLibraryId = pType,
                                Category = int.Parse(category),
                                Path = fileName,
                                CourseId = int.Parse(course),
                                TopicId = int.Parse(topic),
                                Description = link,
                                
                            };
                            // The link form field is stored in Description and the length-checked
                            // description field is stored in ApproveBy. UpdateData maps them the
                            // same way.
                            mFile.ApproveBy = description;

                            // Only the file-name part of avatar is kept, so
                            // "x/y/avatarVELMELIN5-abc.png" becomes "avatarVELMELIN5-abc.png". A
                            // null avatar gives null.
                            mFile.PreviewImage = Path.GetFileName(avatar);

                            mFile.CreateBy = User.Identity.Name;
                            mFile.ActiveBy = User.Identity.Name;
                            // result.Status reports success. On failure, result.Notication is
                            // appended to er for this file.
                            var result = _fileService.Add(mFile);
                            if (result.Status)
                            {
                                count = count + 1;
                                continue;
                            }
                            er = er + "Tập tin: " + pName + ": " + result.Notication + "<br>";
                        #endregion
                    }
                }
                else
                {
                    return Json(new { Status = -1, Pesan = "Vui lòng chọn tập tin cần tải lên", So = 0 }, JsonRequestBehavior.AllowGet);
                }
                // Partial success still returns Status 0, and the Pesan field then carries the
                // messages for the files that failed.
                if (count > 0)
                {
                    return Json(new { Status = 0, Pesan = er, So = count }, JsonRequestBehavior.AllowGet);
                }
                return Json(new { Status = -1, Pesan = er, So = 0 }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // Any exception, including a failed int.Parse, becomes Status -1 with the
                // exception message.
                return Json(new { Status = -1, Pesan = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Saves only the first posted file, and only when its extension is an image type. It goes
        /// under ~/Content/Thumbnail/ with a generated "avatarVELMELIN" name, and that name is
        /// returned in Path. Nothing is written to the database here.
        /// </summary>
        [Authorize]
        public ActionResult UploadAvatar()
        {
            try
            {
                #region Thêm vào table và tải file lên
                var fileData = Request.Files;
                if (fileData.Count > 0)
                {
                    // Any further files in the request are ignored.
                    var p = fileData[0];
                    var pSize = p.ContentLength;
                    var pf = Path.GetExtension(p.FileName);
                    int randomNumber = new Random().Next(0, 1000);
                    string fileName = "avatarVELMELIN" + randomNumber + "-" + Guid.NewGuid() + pf;
                    string[] typeImage = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };
                    // A non-image extension returns Status -1, and no file is written.
                    if (Array.IndexOf(typeImage, Path.GetExtension(p.FileName).ToLower()) != -1)
                    {
                        string path = Server.MapPath("~/Content/Thumbnail/");
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                        var pathFile = Path.Combine(Server.MapPath("~/Content/Thumbnail/"), fileName);
                        p.SaveAs(pathFile);
                        return Json(new { Status = 0, Pesan = "Thành công", Path = fileName }, JsonRequestBehavior.AllowGet);
                    }
                    return Json(new { Status = -1, Pesan = "Vui lòng chọn hình ảnh" }, JsonRequestBehavior.AllowGet);

                }
                return Json(new { Status = -1, Pesan = "Vui lòng chọn tập tin cần tải lên" }, JsonRequestBehavior.AllowGet);

                #endregion
            }
            catch (Exception ex)
            {
                return Json(new { Status = -1, Pesan = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Updates a file record's fields, can replace its preview image, and moves the stored file
        /// to the new category's folder when the category changes. It then saves the record through
        /// the service. An unknown id returns Status -1.
        /// </summary>
        [Authorize]
        public async Task<ActionResult> UpdateData(int id, string name, string author, int course, int topic, string link, string description, int category, string avatar)
        {
            try
            {
                var dbFile = _fileService.GetById(id);
                // cateOld is taken before Category is overwritten below, because it is needed to
                // find the file's current folder.
                int cateOld = dbFile != null ? dbFile.Category : 0;
                if (dbFile != null)
                {
                    dbFile.Name = name;
                    dbFile.Author = author;
                    dbFile.CourseId = course;
                    dbFile.TopicId = topic;
                    dbFile.Description = link;
                    dbFile.Category = category;
                    dbFile.ApproveBy = description;

                    // An avatar of three or more characters counts as a new image. A shorter or
                    // null value keeps the current preview image. The old thumbnail is deleted
                    // from disk before the new name is stored.
                    if (avatar != null && avatar.Length > 2)
                    {
                        var dbFileOldImage = dbFile.PreviewImage;
                        if (System.IO.File.Exists(Server.MapPath("~/Content/Thumbnail/" + dbFileOldImage)))
                        {
                            System.IO.File.Delete(Server.MapPath("~/Content/Thumbnail/" + dbFileOldImage));
                        }
                        dbFile.PreviewImage = Path.GetFileName(avatar);
                    }
                    // When the category changes, the file is copied under the same name from the
                    // old folder to the new one, and then the old copy is deleted. If the old
                    // folder does not exist it is created and nothing is moved. If the file is not
                    // in the old folder, nothing is moved either. In both cases the record still
                    // gets the new category.
                    if (cateOld != category)
                    {
                        string pahtOld = Server.MapPath("~/Content/Upload/" + FunctionHelper.nameFolder[cateOld] + "/");
                        if (Directory.Exists(pahtOld))
                        {
                            var d = Path.Combine(Server.MapPath("~/Content/Upload/" + FunctionHelper.nameFolder[cateOld] + "/"), dbFile.Path);
                            if (System.IO.File.Exists(d))
                            {

                                string pathNew = Server.MapPath("~/Content/Upload/" + FunctionHelper.nameFolder[category] + "/");
                                if (!Directory.Exists(pathNew))
                                {
                                    Directory.CreateDirectory(pathNew);
                                }

                                // The using blocks close both streams before the delete below, so
                                // the source file is released when it is removed.
                                using (FileStream SourceStream = System.IO.File.Open(d, FileMode.Open))
                                {
                                    using (FileStream DestinationStream = System.IO.File.Create(Path.Combine(pathNew, dbFile.Path)))
                                    {
                                        await SourceStream.CopyToAsync(DestinationStream);
                                    }
                                }
                                System.IO.File.Delete(Server.MapPath("~/Content/Upload/" + FunctionHelper.nameFolder[cateOld] + "/" + dbFile.Path));
                            }
                        }
                        else
                        {
                            Directory.CreateDirectory(pahtOld);
                        }
                    }
                   
                    // Only UpdateBy is stamped here; UpdateDate is not set by this action.
                    dbFile.UpdateBy = User.Identity.Name;
                    // The disk changes above have already happened, and a failed Update does not
                    // undo them.
                    var result = _fileService.Update(dbFile);
                    if (result.Status)
                    {
                        return Json(new { Status = 0, Pesan = "Cập nhật thành công" }, JsonRequestBehavior.AllowGet);
                    }
                    return Json(new { Status = -1, Pesan = result.Notication }, JsonRequestBehavior.AllowGet);
                }
                return Json(new { Status = -1, Pesan = "Không tồn tại thông tin tài liệu" }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return Json(new { Status = -1, Pesan = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Deletes the record by id, and after a successful delete removes its thumbnail and stored
        /// file from disk. The folder comes from the category argument and the name from the
        /// file-name part of the path argument, not from the record. An empty path skips all disk
        /// deletion, and a null path throws and is reported through EditError.
        /// </summary>
        [Authorize]
        public ActionResult RemoveData(int id, string path, int category, bool active)
        {
            try
            {
                var oldFile = _fileService.GetById(id);
                if (oldFile != null)
                {
                    var result = _fileService.Delete(id);
                    if (result.Status)
                    {
                        if (path.Length > 0)
                        {
                            var dbFileOldImage = oldFile.PreviewImage;
                            if (System.IO.File.Exists(Server.MapPath("~/Content/Thumbnail/" + dbFileOldImage)))
                            {
                                System.IO.File.Delete(Server.MapPath("~/Content/Thumbnail/" + dbFileOldImage));
                            }
                            // For example, path "a/b/fileVELMELIN3-xyz.pdf" with category 2 checks
                            // ~/Content/Upload/{nameFolder[2]}/fileVELMELIN3-xyz.pdf.
                            if (System.IO.File.Exists(Server.MapPath("~/Content/Upload/" + FunctionHelper.nameFolder[category] + "/" + Path.GetFileName(path))))
                            {
                                System.IO.File.Delete(Server.MapPath("~/Content/Upload/" + FunctionHelper.nameFolder[category] + "/" + Path.GetFileName(path)));
                            }
                        }
                        return GridFilePartial(active);
                    }
                    ViewData["EditError"] = result.Notication;
                    return GridFilePartial(active);
                }
                ViewData["EditError"] = "Không tồn tại dữ liệu này";
                return GridFilePartial(active);
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return GridFilePartial(active);
            }
        }
        /// <summary>
        /// Sets Active to true and stamps ActiveDate, ActiveBy and UpdateBy. The grid is then
        /// rerendered for the active filter passed in, which is the list the client is showing, not
        /// the record's new state. If GetById returns null, setting Active throws and the catch
        /// shows the message.
        /// </summary>
        [Authorize]
        public ActionResult ActiveData(int id, bool active)
        {
            try
            {
                var mFile = _fileService.GetById(id);
                mFile.Active = true;
                mFile.ActiveDate = DateTime.Now;
                mFile.ActiveBy = User.Identity.Name;
                mFile.UpdateBy = User.Identity.Name;
                var result = _fileService.Update(mFile);
                if (result.Status)
                {
                    return GridFilePartial(active);
                }
                ViewData["EditError"] = result.Notication;
                return GridFilePartial(active);
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return GridFilePartial(active);
            }
        }

        #endregion

        #region Handler Grid View
        /// <summary>
        /// The grid's delete is a soft delete: it sets Active to false and stamps the same fields
        /// as ActiveData, leaving the row and files in place. RemoveData is the action that removes
        /// them.
        /// </summary>
        [Authorize]
        public ActionResult EditModesDeletePartial(FileViewModel fileViewModel, bool active)
        {
            try
            {
                var mFile = _fileService.GetById(fileViewModel.ID);
                mFile.Active = false;
                mFile.ActiveDate = DateTime.Now;
                mFile.ActiveBy = User.Identity.Name;
                mFile.UpdateBy = User.Identity.Name;
                var result = _fileService.Update(mFile);
                if (result.Status)
                {
                    return GridFilePartial(active);
                }
                ViewData["EditError"] = result.Notication;
                return GridFilePartial(active);
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return GridFilePartial(active);
            }
        }
        #endregion
    }
}
