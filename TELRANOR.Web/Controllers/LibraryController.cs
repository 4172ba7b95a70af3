/*
 * Serves a course-based file library: a page and its partial views list library files filtered by
 * course, topic and type, and JSON actions upload files and preview images or copy a stored file
 * to a folder on the server machine and open it there. The selected course moves between requests
 * in a "Course" cookie. SetCourseFilter writes that cookie, and Index and LoadLibrary read it with
 * int.Parse, so their filtered data depends on the cookie already being set. Uploads go under
 * ~/Content/Upload/Library with generated names recorded through the file library service, and
 * previews go under ~/Content/Thumbnail. Each action wraps its body in try/catch: view actions
 * then render without data, and JSON actions return Code -1 with the exception message.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using TELRANOR.Web.Models;
using TELRANOR.Service;
using TELRANOR.Web.App_Start;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using AutoMapper;
using TELRANOR.Model.Models;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Diagnostics;

namespace TELRANOR.Web.Controllers
{
    /// <summary>
    /// MVC controller whose collaborators are all supplied through the constructor; only the user
    /// manager has a fallback when it is missing.
    /// </summary>
    public class LibraryController : Controller
    {
        /// <summary>
        /// Backing field for UserManager. UploadFiles and UploadMultiFiles call it directly, so
        /// they use the injected instance and not the OWIN fallback.
        /// </summary>
        private ApplicationUserManager _userManager;
        private ITopicService _topicService;
        private ICourseService _courseService;
        private IEmployeeService _employeeService;
        private ITypeLibraryService _typeLibraryService;
        private IFileLibraryService _fileLibraryService;
        /// <summary>
        /// Turns Course entities into CourseViewModel for the session course list.
        /// </summary>
        private readonly IMapper _mapper;
        /// <summary>
        /// Stores each injected service. The user manager is assigned through the property's
        /// private setter, which writes the same backing field.
        /// </summary>
        public LibraryController(ApplicationUserManager userManager, ICourseService courseService, ITopicService topicService,
            IEmployeeService employeeService, ITypeLibraryService typeLibraryService, IFileLibraryService fileLibraryService,
            IMapper mapper)
        {
            UserManager = userManager;
            _courseService = courseService;
            _topicService = topicService;
            _employeeService = employeeService;
            _typeLibraryService = typeLibraryService;
            _fileLibraryService = fileLibraryService;
            _mapper = mapper;
        }

        /// <summary>
        /// Returns the injected manager, or the one registered in the request's OWIN context when
        /// the field is null.
        /// </summary>
        public ApplicationUserManager UserManager
        {
            get
            {
                // The fallback needs a live HttpContext, so it works only while a request is being
                // handled.
                return _userManager ?? HttpContext.GetOwinContext().GetUserManager<ApplicationUserManager>();
            }
            private set
            {
                _userManager = value;
            }
        }

        //
        // GET: /Library/

        [Session]
        [Authorize]
        public ActionResult Index()
        {
            // Builds the main library page. It loads the user's courses into the session, adds the
            // active-course filter when the user has any course, and fills the topic, type and
            // file data only when a "Course" cookie is present.
            try
            {
                var idUser = User.Identity.GetUserId();
                // Looks up courses by the signed-in user's identity id, so different users get
                // different session lists.
                var listCourseFull = _courseService.GetListCourseByUserId(idUser);
                var listCourseViewModel = _mapper.Map<IEnumerable<Course>, IEnumerable<CourseViewModel>>(listCourseFull);
                // ToList materializes the mapped sequence before it is stored, so the session
                // holds a concrete list and not a deferred query.
                SessionHelper.Information.Courses = listCourseViewModel.ToList();
                // The active-course list is loaded only when the user has at least one course.
                // With zero courses, CourseFilterLayoutData stays unset.
                if ((SessionHelper.Information.Courses != null) && (SessionHelper.Information.Courses.Count() > 0))
                {
                    // Count() on a List reads its count; a list with no items leaves the ViewBag
                    // entry unset rather than empty.
                    var data = _courseService.GetAllByActive(true).ToList();
                    if (data.Count() > 0)
                    {
                        ViewBag.CourseFilterLayoutData = data;
                    }
                }
               

                // A missing cookie skips the filter data, and the page renders without topics,
                // types or files. A non-numeric cookie value makes int.Parse throw, and the catch
                // renders the same bare page.
                if (System.Web.HttpContext.Current.Request.Cookies["Course"] != null)
                {
                    //lấy danh sách chủ đề
                    var topics = _topicService.GetByCourse(int.Parse(System.Web.HttpContext.Current.Request.Cookies["Course"].Value));
                    // Copied into a List so that a placeholder entry can be inserted at the front.
                    var dataTypeLibrary = _typeLibraryService.GetAllTypeLibrary().ToList();
                    var dataTopic = topics.OrderBy(s => s.CreateDate).ToList();
                    // The cookie is parsed again here; the same value picks the topics and the
                    // files.
                    var fileLibraries = _fileLibraryService.GetAllByCourse(int.Parse(System.Web.HttpContext.Current.Request.Cookies["Course"].Value)).ToList();
                    // DataLibrary is set only when the course has files, so the view must handle
                    // an unset entry, not just an empty list.
                    if (fileLibraries.Count() > 0)
                    {
                        ViewBag.DataLibrary = fileLibraries.OrderByDescending(x => x.CreateDate).ToList();
                    }
                    // Placeholder entries with ID 0 stand for "no filter" in the topic and type
                    // combos. LoadLibrary receives that 0 as its topic or type argument.
                    Topic allTopic = new Topic { ID = 0, Name = "Tất cả" };
                    TypeLibrary allTypeLibrary = new TypeLibrary { ID = 0, Name = "Tất cả" };
                    // Inserted at index 0 so that the placeholder appears first, ahead of the real
                    // types and the topics sorted oldest first.
                    dataTypeLibrary.Insert(0, allTypeLibrary);
                    dataTopic.Insert(0, allTopic);
                    ViewBag.TopicFilterData = dataTopic;
                    ViewBag.TypeLibraryFilterData = dataTypeLibrary;
                }
                ViewBag.Menu = "Library";
                return View();
            }
            catch (Exception ex)
            {
                // Any failure above still sets the menu marker and returns the page, so the user
                // sees a page without data instead of an error.
                ViewBag.Menu = "Library";
                return View();
            }
        }

        /// <summary>
        /// Remembers the chosen course in a cookie and returns the topic combo for it, with the ID
        /// 0 placeholder first. The cookie is what Index and LoadLibrary later parse.
        /// </summary>
        [Authorize]
        public ActionResult SetCourseFilter(int course)
        {
            try
            {
                // The cookie value is the integer course id as text, which round-trips through
                // int.Parse in the reading actions.
                var libCookie = new HttpCookie("Course", course.ToString());
                // Expires eight hours after the server's local time; after that the browser drops
                // it, and the other actions fall back to no course.
                libCookie.Expires = DateTime.Now.AddHours(8);
                Response.Cookies.Add(libCookie);

                // Loaded for the course argument directly, so the combo is correct even though the
                // new cookie reaches the browser only with this response.
                var topics = _topicService.GetByCourse(course).ToList();
                Topic allTopic = new Topic { ID = 0, Name = "Tất cả" };
                TypeLibrary allTypeLibrary = new TypeLibrary();
                allTypeLibrary.ID = 0;
                allTypeLibrary.Name = "Tất cả";
                // Same ID 0 placeholder as in Index, placed first so the combo opens on the "no
                // filter" choice.
                topics.Insert(0, allTopic);
                //dữ liệu vào viewbag
                ViewBag.TopicFilterData = topics.ToList();
                // On an exception the same partial is rendered, but TopicFilterData may be unset.
                return PartialView("ComboboxTopicPartital");
            }
            catch (Exception ex)
            {
                return PartialView("ComboboxTopicPartital");
            }

        }
        /// <summary>
        /// Passes a link through to a partial view. LinkExist and EditorLink are set only for a
        /// non-empty link; a null or empty link renders the partial with both unset.
        /// </summary>
        [Authorize]
        public ActionResult LoadContentGoogle(string link)
        {
            try
            {
                if (link != null && link.Length > 0)
                {
                    ViewBag.LinkExist = true;
                    ViewBag.EditorLink = link;
                }
                return PartialView("ContentContentGoogle");
            }
            catch (Exception ex)
            {
                return PartialView("ContentContentGoogle");
            }

        }

        /// <summary>
        /// Reloads the file list for the cookie's course, filtered by topic and type (0 being the
        /// placeholder value), with the search text only when it is non-empty.
        /// </summary>
        [Authorize]
        public ActionResult LoadLibrary(int topic, int type, string search)
        {
            try
            {
                var fileLibraries = new List<FileLibrary>();
                // Null and empty search text both take the query without search.
                if (search != null && search.Length > 0)
                {
                    // A missing "Course" cookie makes the indexer return null and the Value access
                    // throw; the catch then renders the partial with no data.
                    fileLibraries = _fileLibraryService.GetAllByCourseTopicTypeLibraryAndSearch(int.Parse(System.Web.HttpContext.Current.Request.Cookies["Course"].Value), topic, type, search).ToList();
                }
                else
                {
                    fileLibraries = _fileLibraryService.GetAllByCourseTopicTypeLibrary(int.Parse(System.Web.HttpContext.Current.Request.Cookies["Course"].Value), topic, type).ToList();
                }
                // Newest first by CreateDate. DataLibrary is left unset when nothing matches.
                if (fileLibraries.Count() > 0)
                {
                    ViewBag.DataLibrary = fileLibraries.OrderByDescending(x => x.CreateDate).ToList();
                }
                return PartialView("ContentLibraryPartital");
            }
            catch (Exception ex)
            {
                return PartialView("ContentLibraryPartital");
            }

        }

        /// <summary>
        /// Copies a stored upload from the category's folder into a save folder on the machine
        /// running the server and opens it with that machine's default program. If a file with that
        /// name is already in the save folder, nothing is copied, and the JSON returns the data
        /// that LoadFileAgain takes.
        /// </summary>
        [Authorize]
        public async Task<ActionResult> LoadFile(int category, string name)
        {
            try
            {
                // GetFileName keeps only the last path component. For example "a/b/report.pdf"
                // becomes "report.pdf", so the lookup stays directly inside the category folder.
                name = System.IO.Path.GetFileName(name);
                string pathOld = System.IO.Path.Combine(Server.MapPath("~/Content/Upload/" + FunctionHelper.nameFolder[category] + "/"), name);
                if (category == (int)FunctionHelper.Category.TeacherPowerpoint)
                {
                    pathOld = System.IO.Path.Combine(Server.MapPath("~/Content/Upload/" + FunctionHelper.nameFolder[category] + "/"), name);
                }
                if (System.IO.File.Exists(pathOld))
                {
                    // The save location is the process user's Personal folder unless
                    // FunctionHelper.folderSave names an existing directory, in which case that
                    // directory wins.
                    string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    if (System.IO.Directory.Exists(FunctionHelper.folderSave))
                    {
                        path = FunctionHelper.folderSave;
                    }
                    // A fixed subfolder under the chosen location, created on first use.
                    string folder = path + "\\GDVIETNAM";
                    if (!System.IO.Directory.Exists(folder))
                    {
                        System.IO.Directory.CreateDirectory(folder);
                    }
                    // Same name as the source, so a second call for the same file finds this copy
                    // and takes the existing-file branch below.
                    string fname = System.IO.Path.Combine(folder, name);
                    //nếu đã tồn tại file này rồi
                    if (System.IO.File.Exists(fname))
                    {
                        // Code stays 0, and ExistFile marks the conflict. PathExist, Name and
                        // Category line up with LoadFileAgain's pathOld, nameRoot and
                        // categoryRoot, so the caller can either open the existing copy or
                        // overwrite it.
                        return Json(new { Code = 0, Notication = "Đã tồn tại tập tin cùng tên", ExistFile = true, PathExist = fname, Name = name, Category = category }, JsonRequestBehavior.AllowGet);
                    }
                    // The source is opened with FileMode.Open and the destination with
                    // File.Create. The using blocks close both streams before Process.Start opens
                    // the copy.
                    using (System.IO.FileStream sourceStream = System.IO.File.Open(pathOld, System.IO.FileMode.Open))
                    {
                        using (System.IO.FileStream destinationStream = System.IO.File.Create(System.IO.Path.Combine(folder, name)))
                        {
                            await sourceStream.CopyToAsync(destinationStream);
                        }
                    }
                    // Starts the file through the operating system's association on the server
                    // machine. An error here goes to the catch, so the copy stays on disk while
                    // the response reports Code -1.
                    Process.Start(fname);
                    return Json(new { Code = 0, Notication = "Thao tác thành công", ExistFile = false }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    // No source file in the category folder gives Code -1 and no copy.
                    return Json(new { Code = -1, Notication = "Chưa tìm thấy tập tin này" }, JsonRequestBehavior.AllowGet); ;
                }

            }
            catch (Exception ex)
            {
                // Exceptions, such as an unusable category lookup or a locked file, come back as
                // Code -1 with the exception text.
                return Json(new { Code = -1, Notication = ex.Message }, JsonRequestBehavior.AllowGet); ;
            }
        }
        /// <summary>
        /// Finishes the existing-file case from LoadFile. With next false it opens the copy already
        /// at pathOld. With next true it copies the source again, overwriting the copy in the save
        /// folder, and opens it.
        /// </summary>
        [Authorize]
        public async Task<ActionResult> LoadFileAgain(int categoryRoot, string nameRoot, string pathOld, bool next)
        {
            try
            {
                // next false never touches the upload folders. It only checks and opens pathOld.
                if (!next)
                {
                    string pathSave = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    if (System.IO.Directory.Exists(FunctionHelper.folderSave))
                    {
                        pathSave = FunctionHelper.folderSave;
                    }
                    // The save folder is resolved the same way as in LoadFile, then normalized
                    // with GetFullPath and given a trailing separator for the prefix test below.
                    string folderSave = System.IO.Path.GetFullPath(pathSave + "\\GDVIETNAM") + System.IO.Path.DirectorySeparatorChar;
                    // pathOld must be non-empty, lie inside the save folder after full-path
                    // resolution and exist. The trailing separator makes a sibling such as
                    // "…\FolderX\a.pdf" fail against "…\Folder\". Case is ignored in the
                    // comparison.
                    if (!string.IsNullOrEmpty(pathOld)
                        && System.IO.Path.GetFullPath(pathOld).StartsWith(folderSave, StringComparison.OrdinalIgnoreCase)
                        && System.IO.File.Exists(pathOld))
                    {
                        // Opens the existing copy unchanged on the server machine.
                        Process.Start(pathOld);
                        return Json(new { Code = 0, Notication = "Thao tác thành công" }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        return Json(new { Code = -1, Notication = "Không tồn tại tập tin này" }, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    // As in LoadFile, the name is reduced to its last component before it is
                    // combined with the category folder.
                    nameRoot = System.IO.Path.GetFileName(nameRoot);
                    string pathOldUpdate = System.IO.Path.Combine(Server.MapPath("~/Content/Upload/" + FunctionHelper.nameFolder[categoryRoot] + "/"), nameRoot);
                    if (categoryRoot == (int)FunctionHelper.Category.TeacherPowerpoint)
                    {
                        pathOldUpdate = System.IO.Path.Combine(Server.MapPath("~/Content/Upload/" + FunctionHelper.nameFolder[categoryRoot] + "/"), nameRoot);
                    }
                    if (System.IO.File.Exists(pathOldUpdate))
                    {
                        string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                        if (System.IO.Directory.Exists(FunctionHelper.folderSave))
                        {
                            path = FunctionHelper.folderSave;
                        }
                        string folder = path + "\\GDVIETNAM";
                        if (!System.IO.Directory.Exists(folder))
                        {
                            System.IO.Directory.CreateDirectory(folder);
                        }
                        // File.Create truncates an existing file with this name, so the earlier
                        // copy is replaced by the current source.
                        string fname = System.IO.Path.Combine(folder, nameRoot);
                        using (System.IO.FileStream sourceStream = System.IO.File.Open(pathOldUpdate, System.IO.FileMode.Open))
                        {
                            using (System.IO.FileStream destinationStream = System.IO.File.Create(System.IO.Path.Combine(folder, nameRoot)))
                            {
                                await sourceStream.CopyToAsync(destinationStream);
                            }
                        }
                        // Opens the freshly written copy; both streams are already closed by the
                        // using blocks.
                        Process.Start(fname);
                        return Json(new { Code = 0, Notication = "Thao tác thành công" }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        return Json(new { Code = -1, Notication = "Chưa tìm thấy tập tin này" }, JsonRequestBehavior.AllowGet); ;
                    }
                }
            }
            catch (Exception ex)
            {
                return Json(new { Code = -1, Notication = ex.Message }, JsonRequestBehavior.AllowGet); ;
            }
        }
        /// <summary>
        /// Uploads one or more files under one display name into the course and topic from the
        /// form. Each accepted file is saved under a generated name and recorded through the file
        /// library service; failures are gathered into an HTML message.
        /// </summary>
        [Authorize]
        public async Task<ActionResult> UploadFiles()
        {
            try
            {
                // Form fields: "name" is the display name, "course" and "topic" are integer ids
                // parsed later, and "avatar" is stored as-is as the preview image.
                var name = Request.Form["name"];
                var course = Request.Form["course"];
                var topic = Request.Form["topic"];
                // Uses the backing field set by the constructor. An unknown user name or a missing
                // employee record ends the call before any file is read.
                var user = await _userManager.FindByNameAsync(User.Identity.Name);
                if (user == null)
                {
                    return Json(new { Code = -1, Notication = "Chưa tồn tại thông tin tài khoản" }, JsonRequestBehavior.AllowGet);
                }
                var emp = _employeeService.GetById(user.EmployeeId);
                if (emp == null)
                {
                    return Json(new { Code = -1, Notication = "Chưa tồn tại thông tin người dùng" }, JsonRequestBehavior.AllowGet);
                }

                var employeeName = emp.FullName;
                var avatar = Request.Form["avatar"];
                int countfileUploadSuccess = 0;
                string error = "";
                HttpFileCollectionBase files = Request.Files;
                // An empty upload gives Code -1 with CountSuccess 0.
                if (files.Count > 0)
                {
                    string[] audioExtensions = { ".mp3", ".wma", ".wav", ".flac", ".aac", ".ogg", ".aiff" };
                    string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };
                    string[] videoExtensions = { ".avi", ".flv", ".wmv", ".mov", ".mp4", ".mpeg", ".divx", ".3gp" };
                    string[] powerPointExtensions = { ".pptx", ".pptm", ".ppt", ".potx", ".potm", ".pot", ".ppsx", ".ppsm", ".pps" };
                    string[] excelExtensions = { ".xls", ".xlsm", ".xlsx", ".xlt", ".xltm", ".xltx", ".xla", ".xll", ".xlm" };
                    string[] wordExtension = { ".doc", ".docx" };
                    string[] pdfExtension = { ".pdf" };
                    string[] documentExtension = { ".txt" };

                    for (int i = 0; i < files.Count; i++)
                    {
                        // With one file the name is kept. With several, each gets a 1-based
                        // suffix: "Lesson" with three files gives "Lesson 1", "Lesson 2", "Lesson
                        // 3".
                        var nameSave = name;
                        if (files.Count > 1)
                        {
                            nameSave = name + " " + (i + 1);
                        }
                        HttpPostedFileBase file = files[i];
                        string fname = file.FileName;
                        double fileSize = file.ContentLength;
                        int typeLibraryId = (int)TypeLibraryId.Document;
                        string extension = Path.GetExtension(file.FileName);
                        // A new Random per file can repeat its number, so uniqueness of the stored
                        // name comes from the GUID. The original extension is kept with its case,
                        // so "a.JPG" is stored with ".JPG".
                        int numRandom = new Random().Next(0, 1000);
                        string fileName = "fileGDVN" + numRandom + "-" + System.Guid.NewGuid().ToString() + extension;


                        // Extensions are compared lowercased. Word, PowerPoint and Excel files are
                        // rejected by name, and so is anything outside the image, video, audio,
                        // pdf and txt lists. That leaves those five groups as the accepted ones.
                        if (Array.IndexOf(wordExtension, Path.GetExtension(file.FileName).ToLower()) != -1
                            || Array.IndexOf(powerPointExtensions, Path.GetExtension(file.FileName).ToLower()) != -1
                            || Array.IndexOf(excelExtensions, Path.GetExtension(file.FileName).ToLower()) != -1
                            || !imageExtensions.Concat(videoExtensions).Concat(audioExtensions).Concat(pdfExtension).Concat(documentExtension).Contains(Path.GetExtension(file.FileName).ToLower())
                            )
                        {
                            error = error + "Tập tin: " + fname + ": Không thuộc định dạng cho phép tải lên <br>";
                        }
                        else
                        {
                            // The type defaults to Document, which is what ".txt" ends with, since
                            // it matches none of the four checks.
                            if (Array.IndexOf(imageExtensions, Path.GetExtension(file.FileName).ToLower()) != -1)
                            {
                                typeLibraryId = (int)TypeLibraryId.Image;
                            }
                            else if (Array.IndexOf(videoExtensions, Path.GetExtension(file.FileName).ToLower()) != -1)
                            {
                                typeLibraryId = (int)TypeLibraryId.Video;
                            }
                            else if (Array.IndexOf(audioExtensions, Path.GetExtension(file.FileName).ToLower()) != -1)
                            {
                                typeLibraryId = (int)TypeLibraryId.Audio;
                            }
                            else if (Array.IndexOf(pdfExtension, Path.GetExtension(file.FileName).ToLower()) != -1)
                            {
                                typeLibraryId = (int)TypeLibraryId.Pdf;
                            }
                            // Created on first use; later uploads reuse the folder.
                            string fileFolder = Server.MapPath("~/Content/Upload/Library/");
                            if (!System.IO.Directory.Exists(fileFolder))
                            {
                                System.IO.Directory.CreateDirectory(fileFolder);
                            }
                            string pathFileUpload = System.IO.Path.Combine(Server.MapPath("~/Content/Upload/Library/"), fileName);
                            // The file is written to disk before the service call. The record
                            // stores only the generated name, not the folder.
                            file.SaveAs(pathFileUpload);
                            // int.Parse on course or topic throws for missing or non-numeric
                            // values. The outer catch then returns only the exception message, and
                            // files saved earlier in the loop are not counted in the response.
                            FileLibrary fileLibrary = new FileLibrary
                            {
                                Name = nameSave,
                                Size = fileSize,
                                TypeLibraryId = typeLibraryId,
                                Path = fileName,
                                CourseId = int.Parse(course),
                                TopicId = int.Parse(topic),
                                PreviewImage = avatar,
                                CreateBy = User.Identity.Name,
                                ActiveBy = User.Identity.Name
                            };
                            // The service result decides success. Its Notication text is added to
                            // the error list for that file.
                            var result = _fileLibraryService.Add(fileLibrary);
                            if (result.Status == true)
                            {
                                countfileUploadSuccess = countfileUploadSuccess + 1;
                            }
                            else
                            {
                                error = error + "Tập tin: " + fname + ": " + result.Notication + "<br>";
                            }
                        }
                    }
                }
                else
                {
                    return Json(new { Code = -1, Notication = "Vui lòng chọn tập tin cần tải lên", CountSuccess = 0 }, JsonRequestBehavior.AllowGet);
                }
                // One success is enough for Code 0. Notication then carries the messages for any
                // rejected files and may be empty.
                if (countfileUploadSuccess > 0)
                {
                    return Json(new { Code = 0, Notication = error, CountSuccess = countfileUploadSuccess }, JsonRequestBehavior.AllowGet);
                }
                // Reached when every file was rejected or failed to save in the service; the
                // gathered messages explain each one.
                return Json(new { Code = -1, Notication = error, CountSuccess = 0 }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // The message from any exception thrown above, such as a parse failure or an I/O
                // error.
                return Json(new { Code = -1, Notication = ex.Message }, JsonRequestBehavior.AllowGet); ;
            }
        }

        /// <summary>
        /// Copies the rest of the stream into a byte array through a MemoryStream. UploadMultiFiles
        /// uses it to feed the image scaler.
        /// </summary>
        private byte[] ReadFully(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
        /// <summary>
        /// Multi-file upload where each file has its own name field. For images it also writes a
        /// scaled copy into the thumbnail folder and uses it as the preview.
        /// </summary>
        [Authorize]
        public async Task<ActionResult> UploadMultiFiles()
        {
            try
            {
                var course = Request.Form["course"];
                var topic = Request.Form["topic"];
                var user = await _userManager.FindByNameAsync(User.Identity.Name);
                if (user == null)
                {
                    return Json(new { Code = -1, Notication = "Chưa tồn tại thông tin tài khoản" }, JsonRequestBehavior.AllowGet);
                }
                var emp = _employeeService.GetById(user.EmployeeId);
                if (emp == null)
                {
                    return Json(new { Code = -1, Notication = "Chưa tồn tại thông tin người dùng" }, JsonRequestBehavior.AllowGet);
                }

                var employeeName = emp.FullName;
                int countfileUploadSuccess = 0;
                string error = "";
                HttpFileCollectionBase files = Request.Files;
                if (files.Count > 0)
                {
                    string[] audioExtensions = { ".mp3", ".wma", ".wav", ".flac", ".aac", ".ogg", ".aiff" };
                    string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };
                    string[] videoExtensions = { ".avi", ".flv", ".wmv", ".mov", ".mp4", ".mpeg", ".divx", ".3gp" };
                    string[] powerPointExtensions = { ".pptx", ".pptm", ".ppt", ".potx", ".potm", ".pot", ".ppsx", ".ppsm", ".pps" };
                    string[] excelExtensions = { ".xls", ".xlsm", ".xlsx", ".xlt", ".xltm", ".xltx", ".xla", ".xll", ".xlm" };
                    string[] wordExtension = { ".doc", ".docx" };
                    string[] pdfExtension = { ".pdf" };
                    string[] documentExtension = { ".txt" };

                    for (int i = 0; i < files.Count; i++)
                    {
                        // Field "name_0" pairs with the first file, "name_1" with the second, and
                        // so on. A missing or empty field leaves Name unset on the record.
                        var nameSave = Request.Form["name_" + i];
                        HttpPostedFileBase file = files[i];
                        string fname = file.FileName;
                        double fileSize = file.ContentLength;
                        int typeLibraryId = (int)TypeLibraryId.Document;
                        string extension = Path.GetExtension(file.FileName);
                        int numRandom = new Random().Next(0, 1000);
                        string fileName = "fileGDVN" + numRandom + "-" + System.Guid.NewGuid().ToString() + extension;
                        // The thumbnail name shares the random number with the stored file name
                        // but has its own GUID, so the two names differ.
                        string avatarName = "avatarGDVN" + numRandom + "-" + System.Guid.NewGuid().ToString() + extension;


                        if (Array.IndexOf(wordExtension, Path.GetExtension(file.FileName).ToLower()) != -1
                            || Array.IndexOf(powerPointExtensions, Path.GetExtension(file.FileName).ToLower()) != -1
                            || Array.IndexOf(excelExtensions, Path.GetExtension(file.FileName).ToLower()) != -1
                            || !imageExtensions.Concat(videoExtensions).Concat(audioExtensions).Concat(pdfExtension).Concat(documentExtension).Contains(Path.GetExtension(file.FileName).ToLower())
                            )
                        {
                            error = error + "Tập tin: " + fname + ": Không thuộc định dạng cho phép tải lên <br>";
                        }
                        else
                        {
                            if (Array.IndexOf(imageExtensions, Path.GetExtension(file.FileName).ToLower()) != -1)
                            {
                                typeLibraryId = (int)TypeLibraryId.Image;
                            }
                            else if (Array.IndexOf(videoExtensions, Path.GetExtension(file.FileName).ToLower()) != -1)
                            {
                                typeLibraryId = (int)TypeLibraryId.Video;
                            }
                            else if (Array.IndexOf(audioExtensions, Path.GetExtension(file.FileName).ToLower()) != -1)
                            {
                                typeLibraryId = (int)TypeLibraryId.Audio;
                            }
                            else if (Array.IndexOf(pdfExtension, Path.GetExtension(file.FileName).ToLower()) != -1)
                            {
                                typeLibraryId = (int)TypeLibraryId.Pdf;
                            }
                            string fileFolder = Server.MapPath("~/Content/Upload/Library/");
                            string fileFolderImage = Server.MapPath("~/Content/Thumbnail/");
                            if (!System.IO.Directory.Exists(fileFolder))
                            {
                                System.IO.Directory.CreateDirectory(fileFolder);
                            }
                            if (!System.IO.Directory.Exists(fileFolderImage))
                            {
                                System.IO.Directory.CreateDirectory(fileFolderImage);
                            }
                            string pathFileUpload = System.IO.Path.Combine(Server.MapPath("~/Content/Upload/Library/"), fileName);
                            string pathThumbnail = System.IO.Path.Combine(Server.MapPath("~/Content/Thumbnail/"), avatarName);

                            // Only images get a thumbnail. The bytes are read from the upload
                            // stream, passed to FunctionHelper.ScaleImage with 548 and 823, and
                            // the result is written to the thumbnail folder.
                            if (typeLibraryId == (int)TypeLibraryId.Image)
                            {
                                byte[] thumbnail = FunctionHelper.ScaleImage(ReadFully(file.InputStream), 548, 823);
                                System.IO.File.WriteAllBytes(pathThumbnail, thumbnail);
                            }
                            else
                            {
                                // Non-images get a null PreviewImage, since no thumbnail file
                                // exists for them.
                                avatarName = null;
                            }
                            // The full file goes to the library folder under its generated name,
                            // alongside any thumbnail.
                            file.SaveAs(pathFileUpload);

                            FileLibrary fileLibrary = new FileLibrary
                            {

                                Size = fileSize,
                                TypeLibraryId = typeLibraryId,
                                Path = fileName,
                                CourseId = int.Parse(course),
                                TopicId = int.Parse(topic),
                                PreviewImage = avatarName,
                                CreateBy = User.Identity.Name,
                                ActiveBy = User.Identity.Name
                            };
                            // Name is assigned only for a non-empty value, so an unnamed file is
                            // recorded with whatever default the FileLibrary type provides.
                            if (!string.IsNullOrEmpty(nameSave))
                            {
                                fileLibrary.Name = nameSave;
                            }
                            // Success counting and error gathering follow the same rules as in
                            // UploadFiles.
                            var result = _fileLibraryService.Add(fileLibrary);
                            if (result.Status == true)
                            {
                                countfileUploadSuccess = countfileUploadSuccess + 1;
                            }
                            else
                            {
                                error = error + "Tập tin: " + fname + ": " + result.Notication + "<br>";
                            }
                        }
                    }
                }
                else
                {
                    return Json(new { Code = -1, Notication = "Vui lòng chọn tập tin cần tải lên", CountSuccess = 0 }, JsonRequestBehavior.AllowGet);
                }
                if (countfileUploadSuccess > 0)
                {
                    return Json(new { Code = 0, Notication = error, CountSuccess = countfileUploadSuccess }, JsonRequestBehavior.AllowGet);
                }
                return Json(new { Code = -1, Notication = error, CountSuccess = 0 }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return Json(new { Code = -1, Notication = ex.Message }, JsonRequestBehavior.AllowGet); ;
            }
        }
        /// <summary>
        /// Stores a single image unchanged in the thumbnail folder and returns its generated name.
        /// That name has the same form as the PreviewImage values that the upload actions record.
        /// </summary>
        [Authorize]
        public ActionResult UploadAvatar()
        {
            try
            {
                HttpFileCollectionBase files = Request.Files;
                if (files.Count > 0)
                {
                    string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };
                    // Only the first file is used; any others in the request are ignored.
                    HttpPostedFileBase file = files[0];
                    string fname = file.FileName;
                    double fileSize = file.ContentLength;
                    string extension = Path.GetExtension(file.FileName);
                    int numRandom = new Random().Next(0, 1000);
                    // Same naming scheme as the upload thumbnails: a fixed prefix, a number from 0
                    // to 999, a GUID, then the original extension.
                    string avatarName = "avatarGDVN" + numRandom + "-" + System.Guid.NewGuid().ToString() + extension;
                    // Only the image extensions are accepted, compared lowercased; any other file
                    // gives Code -1 and nothing is saved.
                    if (Array.IndexOf(imageExtensions, Path.GetExtension(file.FileName).ToLower()) != -1)
                    {
                        string fileFolderImage = Server.MapPath("~/Content/Thumbnail/");
                        if (!System.IO.Directory.Exists(fileFolderImage))
                        {
                            System.IO.Directory.CreateDirectory(fileFolderImage);
                        }
                        string pathThumbnail = System.IO.Path.Combine(Server.MapPath("~/Content/Thumbnail/"), avatarName);
                        // The file is saved as uploaded, without scaling, unlike the thumbnails
                        // made in UploadMultiFiles.
                        file.SaveAs(pathThumbnail);
                        return Json(new { Code = 0, Notication = "Thành công", Avatar = avatarName }, JsonRequestBehavior.AllowGet); ;
                    }
                    else
                    {
                        return Json(new { Code = -1, Notication = "Vui lòng chọn hình ảnh" }, JsonRequestBehavior.AllowGet); ;
                    }
                }
                else
                {
                    return Json(new { Code = -1, Notication = "Vui lòng chọn tập tin cần tải lên" }, JsonRequestBehavior.AllowGet); ;
                }
            }
            catch (Exception ex)
            {
                return Json(new { Code = -1, Notication = ex.Message }, JsonRequestBehavior.AllowGet); ;
            }
        }

        /// <summary>
        /// Passes the site-relative library URL for the given stored name to the view; the file's
        /// existence is not checked here.
        /// </summary>
        [Authorize]
        public ActionResult ViewFilePage(string url)
        {
            try
            {
                // Plain concatenation, so the url argument is used exactly as given after the
                // library folder prefix.
                ViewBag.FileData = "/Content/Upload/Library/" + url;
                return View();
            }
            catch (Exception ex)
            {
                return View();
            }
        }

        /// <summary>
        /// Renders the rich-text partial, setting DocumentUrl only when the named file exists in
        /// the library folder.
        /// </summary>
        [Authorize]
        public ActionResult LoadRichText(string url)
        {
            try
            {
                // Names of two characters or fewer are treated as absent and skip the lookup.
                if (url != null && url.Length > 2)
                {
                    var urlSave = "/Content/Upload/Library/" + url;
                    string serverPath = Server.MapPath("~/Content/Upload/Library/" + url);
                    // The server path and the site URL are built from the same argument, so
                    // DocumentUrl is set only for a file present on disk.
                    if (System.IO.File.Exists(serverPath))
                    {
                        ViewBag.DocumentUrl = urlSave;
                        return PartialView("ContentRichTextPartital");
                    }
                    // Every branch returns the same partial; only whether DocumentUrl is set
                    // differs.
                    return PartialView("ContentRichTextPartital");
                }
                return PartialView("ContentRichTextPartital");
            }
            catch (Exception ex)
            {
                return PartialView("ContentRichTextPartital");
            }

        }
    }
}
