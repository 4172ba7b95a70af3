using System.Web.Mvc;
using TELRANOR.Service;
using System;
using System.IO;
using TELRANOR.Web.Models.System;
using System.Collections.Generic;
using TELRANOR.Web.Models;
using TELRANOR.Web.Infrastructure.Extensions;
using System.Web;
using TELRANOR.Model.Models;
using TELRANOR.Model.Common;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;

namespace TELRANOR.Web.Controllers
{
    /// <summary>
    /// Bulk import of a zip archive into a course. Folders become topics or select type books, and
    /// each file is stored as a lesson file (FileBook) or a library file (FileLibrary).
    /// </summary>
    public class ImportController : Controller
    {
        ITopicService _topicService;
        ICourseService _courseService;
        IFileLibraryService _fileLibraryService;
        ITypeBookService _typeBookService;
        IFileBookService _fileBookService;
        ITypeLessonPlanService _typeLessonPlanService;
        private readonly IMapper _mapper;
        private readonly LibraryController _libraryController;

        public ImportController(ITopicService topicService,
            ICourseService courseService, IMapper mapper,
            IFileLibraryService fileLibraryService,
            IFileBookService fileBookService,
            ITypeBookService typeBookService,
            ITypeLessonPlanService typeLessonPlanService)
        {
            _topicService = topicService;
            _courseService = courseService;
            _mapper = mapper;
            _fileLibraryService = fileLibraryService;
            _fileBookService = fileBookService;
            _typeBookService = typeBookService;
            _typeLessonPlanService = typeLessonPlanService;
        }

        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "Import";
            var courses = _courseService.GetAllByActive(true);
            ViewBag.Course = courses.ToList();
            return View();
        }

        [Authorize]
        public async Task<ActionResult> ImportData()
        {
            // Declared outside the try so the finally block can remove the temporary folder on
            // every exit path, exceptions included.
            string storedFolder = null;
            try
            {
                string message = "";
                string messageError = "";
                string topic = "";
                // Topic name that collects every PDF in the archive; it is created inactive on
                // first need.
                string referenceBooks = "Sách tham khảo";
                // topic, topicSelect and typeBookSelect carry over between rows: each file row is
                // filed under whatever the latest folder row set.
                Topic topicSelect = new Topic();
                List<string> extractedFilePaths = new List<string>();
                bool status = false;
                if (Request.Files.Count > 0)
                {
                    HttpPostedFileBase fileSelect = Request.Files[0];
                    string courseId = Request.Form["course"];
                    int courseIdSelect = 0;
                    int typeBookSelect = 0;
                    if (!string.IsNullOrEmpty(courseId))
                    {
                        // A missing course leaves 0; a non-numeric value throws and ends in the
                        // generic failure response.
                        courseIdSelect = int.Parse(courseId);
                    }
                    if (fileSelect.ContentLength <= 4294967296)
                    {
                        if (fileSelect.FileName.EndsWith(".zip"))
                        {
                            // A fresh GUID folder per request keeps concurrent imports from
                            // overwriting each other's extracted files.
                            storedFolder = Path.Combine(Server.MapPath("~/Temp"), Guid.NewGuid().ToString());
                            Directory.CreateDirectory(storedFolder);
                            string fileZipSelect = Path.Combine(storedFolder, Path.GetFileName(fileSelect.FileName));
                            fileSelect.SaveAs(fileZipSelect);
                            // Each FileData is one row of a flattened folder tree: a level-1
                            // folder, a level-2 folder or a file. Rows are walked in order, which
                            // is what gives the carried-over state its meaning.
                            List<FileData> fileDatas = FunctionHelper.ReadArchiveFile(fileZipSelect, storedFolder, out extractedFilePaths);
                            if (fileDatas.Count > 0)
                            {
                                string resultMessage = "";
                                int countSuccess = 0;
                                int j = 1;
                                for (int i = 0; i < fileDatas.Count; i++)
                                {
                                    FileData item = fileDatas[i];
                                    if (!string.IsNullOrEmpty(item.FolderNameLevel1))
                                    {
                                        // Level-1 folders only add a numbered heading to the
                                        // report, e.g. "1. ", "2. ".
                                        resultMessage += j + ". ";
                                        resultMessage += item.FolderNameLevel1;
                                        j++;
                                    }

                                    else if (!string.IsNullOrEmpty(item.FolderNameLevel2))
                                    {
                                        resultMessage += "- ";
                                        // A level-2 folder whose name matches a type book selects
                                        // that type book and creates no topic.
                                        TypeBook type = _typeBookService.GetTypeBookByName(item.FolderNameLevel2);
                                        if (type != null)
                                        {
                                            typeBookSelect = type.ID;
                                        }
                                        else
                                        {
                                            // Otherwise the type book is cleared and the folder
                                            // becomes a topic if the course lacks one. The
                                            // reference-books name is skipped so that topic is
                                            // only ever created, inactive, by the PDF path.
                                            typeBookSelect = 0;
                                            Topic tpExist = _topicService.GetByNameAndCourse(item.FolderNameLevel2, courseIdSelect);
                                            if (tpExist == null)
                                            {
                                                bool active = true;
                                                if (item.FolderNameLevel2 != referenceBooks)
                                                {
                                                    CreateTopic(item.FolderNameLevel2, courseIdSelect, active);
                                                }
                                            }
                                        }
                                        // Set for type-book folders too. Their files then find a
                                        // topic only if one of that name exists; otherwise they
                                        // fall back to the type book with topic 0.
                                        topic = item.FolderNameLevel2;
                                        resultMessage += item.FolderNameLevel2;
                                    }
                                    if (!string.IsNullOrEmpty(item.FileName))
                                    {
                                        resultMessage += "&nbsp;&nbsp;&nbsp;";
                                        // With no extracted paths left, the file name is only
                                        // listed in the report and nothing is uploaded.
                                        if (extractedFilePaths.Count > 0)
                                        {
                                            HttpPostedFileBase fileImport = null;
                                            // postedFiles is rebuilt from extractedFilePaths for
                                            // every file row, so j1 indexes both lists alike as
                                            // long as the conversion keeps their order.
                                            List<HttpPostedFileBase> postedFiles = FunctionHelper.ConvertToHttpPostedFiles(extractedFilePaths);

                                            for (int j1 = 0; j1 < postedFiles.Count; j1++)
                                            {
                                                if (postedFiles[j1].FileName == item.FileName)
                                                {
                                                    fileImport = postedFiles[j1];
                                                    // Dropping the matched path means a later row with
                                                    // the same file name picks the next extracted file,
                                                    // not this one again.
                                                    extractedFilePaths.RemoveAt(j1);
                                                    break;
                                                }
                                            }
                                            if (topic != "")
                                            {
                                                // PDFs ignore the current folder and always go under
                                                // the reference-books topic, in both branches.
                                                if (Path.GetExtension(fileImport.FileName) == ".pdf")
                                                {
                                                    topicSelect = _topicService.GetByNameAndCourse(referenceBooks, courseIdSelect);
                                                    if (topicSelect == null)
                                                    {
                                                        // The result of CreateTopic is not used; the lookup
                                                        // that follows decides, and if it still finds
                                                        // nothing the file is skipped.
                                                        CreateTopic(referenceBooks, courseIdSelect, false);
                                                        topicSelect = _topicService.GetByNameAndCourse(referenceBooks, courseIdSelect);
                                                    }
                                                    if (topicSelect != null)
                                                    {
                                                        if (UploadFilesByImport(courseId, topicSelect.ID, typeBookSelect, fileImport))
                                                        {
                                                            countSuccess++;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    topicSelect = _topicService.GetByNameAndCourse(topic, courseIdSelect);
                                                    if (topicSelect != null)
                                                    {
                                                        if (UploadFilesByImport(courseId, topicSelect.ID, typeBookSelect, fileImport))
                                                        {
                                                            countSuccess++;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // With no topic of that name, the file is kept only
                                                        // when a type book is selected, stored with topic 0.
                                                        if (typeBookSelect != 0)
                                                        {
                                                            if (UploadFilesByImport(courseId, 0, typeBookSelect, fileImport))
                                                            {
                                                                countSuccess++;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (Path.GetExtension(fileImport.FileName) == ".pdf")
                                                {
                                                    topicSelect = _topicService.GetByNameAndCourse(referenceBooks, courseIdSelect);
                                                    if (topicSelect == null)
                                                    {
                                                        CreateTopic(referenceBooks, courseIdSelect, false);
                                                        topicSelect = _topicService.GetByNameAndCourse(referenceBooks, courseIdSelect);
                                                    }
                                                    if (topicSelect != null)
                                                    {
                                                        if (UploadFilesByImport(courseId, topicSelect.ID, typeBookSelect, fileImport))
                                                        {
                                                            countSuccess++;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Before any level-2 folder, this is whatever
                                                    // topicSelect last held. Both the topic upload and
                                                    // the type-book upload below are attempted, and each
                                                    // success counts.
                                                    if (topicSelect != null)
                                                    {
                                                        if (UploadFilesByImport(courseId, topicSelect.ID, typeBookSelect, fileImport))
                                                        {
                                                            countSuccess++;
                                                        }
                                                    }
                                                    if (typeBookSelect != 0)
                                                    {
                                                        if (UploadFilesByImport(courseId, 0, typeBookSelect, fileImport))
                                                        {
                                                            countSuccess++;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        resultMessage += item.FileName;
                                    }
                                    resultMessage += "</br> ";
                                }

                                // status means the archive was read, not that anything was stored:
                                // it is true even when countSuccess is 0.
                                if (resultMessage != "")
                                {
                                    messageError = resultMessage;
                                    status = true;
                                    if (countSuccess > 0)
                                    {
                                        message = "Tải lên thành công " + countSuccess + " dòng dữ liệu.";
                                    }
                                    else
                                    {
                                        message = "Không có dữ liệu cần thiết để tải thêm.";
                                    }
                                    
                                }
                                else
                                {
                                    status = false;
                                    message = "Tải lên thất bại.";
                                }
                            }
                            else
                            {
                                message = "Không thể giải nén tập tin.";
                                status = false;
                            }
                        }
                        else
                        {
                            message = "Sai định dạng tập tin. Tập tin tải lên phải thuộc dạng .zip.";
                            status = false;
                        }
                    }
                    else
                    {
                        message = "Tập tin tải lên có dung lượng lớn hơn dung lượng cho phép.";
                        status = false;
                    }
                }

                // With no file posted, this returns status false and an empty message.
                return Json(new { Status = status, Message = message, MessageErrorUpload = messageError }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                // Any exception during the walk aborts the whole import with this single message;
                // uploads that already succeeded stay stored.
                return Json(new { Status = false, Message = "Tải lên thất bại, vui lòng kiểm tra lại cấu trúc thư mục." }, JsonRequestBehavior.AllowGet);
            }
            finally
            {
                if (storedFolder != null)
                {
                    try
                    {
                        // Runs after the response value is built; a failed delete is swallowed so
                        // it cannot replace the response.
                        Directory.Delete(storedFolder, true);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }
        
        /// <summary>
        /// Returns the service result, but callers here ignore it and look the topic up again.
        /// </summary>
        public Result CreateTopic(string fileName, int courseID, bool active)
        {
            TopicViewModel topicViewModel = new TopicViewModel
            {
                Name = fileName,
                CourseId = courseID
            };
            Topic topic = new Topic();
            topic.UpdateTopic(topicViewModel);
            topic.CreateDate = DateTime.Now;
            topic.CreateBy = User.Identity.Name;
            topic.Active = active;
            return _topicService.Add(topic);
        }

        /// <summary>
        /// Returns true only when the service Add succeeds. Unsupported extensions and any
        /// exception give false.
        /// </summary>
        public bool UploadFilesByImport(string course, int topic, int book, HttpPostedFileBase file)
        {
            bool status = false;
            try
            {
                // Matching is on the lowercased extension, so ".PDF" and ".pdf" are treated alike.
                string[] FileExtensionsAudio = { ".mp3", ".wma", ".wav", ".flac", ".aac", ".ogg", ".aiff" };
                string[] FileExtensionsImage = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };
                string[] FileExtensionsVideo = { ".avi", ".flv", ".wmv", ".mov", ".mp4", ".mpeg", ".divx", ".3gp" };
                string[] FileExtensionsSlide = { ".pptx", ".pptm", ".ppt", ".potx", ".potm", ".pot", ".ppsx", ".ppsm", ".pps" };
                string[] FileExtensionsExcel = { ".xls", ".xlsm", ".xlsx", ".xlt", ".xltm", ".xltx", ".xla", ".xll", ".xlm" };
                string[] FileExtensionsWord = { ".doc", ".docx" };
                string[] FileExtensionsPDF = { ".pdf" };
                string[] FileExtensionsText = { ".txt" };
                string filelName = file.FileName;

                double fileSize = file.ContentLength;
                // This default is kept for Excel and text files, which reach the library branch
                // without a more specific type.
                int typeId = (int)TypeLibraryId.Document;
                string extension = Path.GetExtension(file.FileName);
                // The display name is the uploaded name minus its extension, e.g. "Bai 1.docx"
                // gives "Bai 1".
                string nameNotExtension = filelName.Substring(0, filelName.Length - extension.Length);
                Random ran = new Random();
                int salt = ran.Next(0, 1000);
                // Stored names never reuse the uploaded name: a prefix, a salt in 0–999 and a
                // GUID, plus the original extension. Repeated imports of the same file therefore
                // do not collide on disk.
                string fileName = "fileGDVN" + salt.ToString() + "-" + Guid.NewGuid().ToString() + extension;
                string avatarName = "avatarGDVN" + salt.ToString() + "-" + Guid.NewGuid().ToString() + extension;

                if (Array.IndexOf(FileExtensionsWord, Path.GetExtension(file.FileName).ToLower()) != -1 ||
                    Array.IndexOf(FileExtensionsSlide, Path.GetExtension(file.FileName).ToLower()) != -1)
                {
                    // Word files get the "Kế hoạch bài dạy" lesson type and slide files "Bài giảng
                    // điện tử". If that type is not found, 0 is stored.
                    int typeLesson = 0;
                    if (Array.IndexOf(FileExtensionsWord, Path.GetExtension(file.FileName).ToLower()) != -1)
                    {
                        TypeLessonPlan typeLessionPlan = _typeLessonPlanService.GetTypeLessonPlanByName("Kế hoạch bài dạy");
                        if (typeLessionPlan != null)
                        {
                            typeLesson = typeLessionPlan.ID;
                        }
                    }
                    else
                    {
                        TypeLessonPlan typeLessionPlan = _typeLessonPlanService.GetTypeLessonPlanByName("Bài giảng điện tử");
                        if (typeLessionPlan != null)
                        {
                            typeLesson = typeLessionPlan.ID;
                        }
                    }

                    // uploading in filesystem 
                    // Convert to binary 
                    string paths = Server.MapPath("~/Content/Upload/Lesson/");
                    if (!Directory.Exists(paths))
                    {
                        Directory.CreateDirectory(paths);
                    }
                    // The whole file is held in memory before it is written.
                    byte[] fileData = ReadFully(file.InputStream);
                    System.IO.File.WriteAllBytes(Path.Combine(Server.MapPath("~/Content/Upload/Lesson/"), fileName), fileData);
                    // End Save to file
                    file.InputStream.Close();

                    // Lesson files record the course and type book; the topic argument is not
                    // stored on them.
                    FileBook objBook = new FileBook()
                    {
                        Name = nameNotExtension,
                        Size = fileSize,
                        TypeBookId = book,
                        Path = fileName,
                        CourseId = int.Parse(course),
                        PreviewImage = null,
                        Active = true,
                        TypeLessonId = typeLesson,
                        CreateBy = User.Identity.Name,
                        ActiveBy = User.Identity.Name
                    };
                    status = _fileBookService.Add(objBook).Status;
                }
                else if (FileExtensionsImage.Concat(FileExtensionsVideo).Concat(FileExtensionsAudio).Concat(FileExtensionsPDF).Concat(FileExtensionsExcel).Concat(FileExtensionsText).Contains(Path.GetExtension(file.FileName).ToLower()))
                {
                    if (Array.IndexOf(FileExtensionsImage, Path.GetExtension(file.FileName).ToLower()) != -1)
                    {
                        typeId = (int)TypeLibraryId.Image;
                    }
                    else if (Array.IndexOf(FileExtensionsVideo, Path.GetExtension(file.FileName).ToLower()) != -1)
                    {
                        typeId = (int)TypeLibraryId.Video;
                    }
                    else if (Array.IndexOf(FileExtensionsAudio, Path.GetExtension(file.FileName).ToLower()) != -1)
                    {
                        typeId = (int)TypeLibraryId.Audio;
                    }
                    else if (Array.IndexOf(FileExtensionsPDF, Path.GetExtension(file.FileName).ToLower()) != -1)
                    {
                        typeId = (int)TypeLibraryId.Pdf;
                    }
                    // uploading in filesystem 
                    string paths = Server.MapPath("~/Content/Upload/Library/");
                    string pathThumbnail = Server.MapPath("~/Content/Thumbnail/");
                    if (!Directory.Exists(paths))
                    {
                        Directory.CreateDirectory(paths);
                    }
                    if (!Directory.Exists(pathThumbnail))
                    {
                        Directory.CreateDirectory(pathThumbnail);
                    }
                    string fileLoad = Path.Combine(Server.MapPath("~/Content/Upload/Library/"), fileName);
                    string fileThumbnailLoad = Path.Combine(Server.MapPath("~/Content/Thumbnail/"), avatarName);
                    // Convert to binary 
                    byte[] fileData = ReadFully(file.InputStream);
                    if (typeId == (int)TypeLibraryId.Image)
                    {
                        // Only images get a thumbnail; every other type stores a null
                        // PreviewImage.
                        byte[] resizedImage = FunctionHelper.ScaleImage(fileData, 548, 823);
                        System.IO.File.WriteAllBytes(fileThumbnailLoad, resizedImage);
                    }
                    else
                    {
                        avatarName = null;
                    }
                    FileLibrary model;
                    System.IO.File.WriteAllBytes(fileLoad, fileData);
                    // End Save to file
                    file.InputStream.Close();
                    model = new FileLibrary()
                    {
                        Size = fileSize,
                        TypeLibraryId = typeId,
                        Path = fileName,
                        CourseId = int.Parse(course),
                        TopicId = topic,
                        PreviewImage = avatarName,
                        CreateBy = User.Identity.Name,
                        ActiveBy = User.Identity.Name
                    };
                    // For a name that is only an extension, such as ".txt", the model keeps its
                    // default Name.
                    if (!string.IsNullOrEmpty(nameNotExtension))
                    {
                        model.Name = nameNotExtension;
                    }
                    status = _fileLibraryService.Add(model).Status;
                }
                return status;

            }
            catch (System.Exception ex)
            {
                return status;
            }
        }
        /// <summary>
        /// Copies from the stream's current position to the end; the caller keeps ownership of the
        /// stream and closes it.
        /// </summary>
        private byte[] ReadFully(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
