/*
 * Serves the lesson-file pages for one book and the AJAX actions those pages call. Index caches
 * the user's menus and employee profile in SessionHelper and sets a "Course" cookie, and
 * LoadLesson later reads that cookie, so LoadLesson fails until Index or SetCourseFilter has run.
 * The list actions read FileBook records through the file-book service, sorted newest first. The
 * upload actions save lesson documents and preview images under Content folders. LoadFile and
 * LoadFileAgain copy an uploaded file into a GDVIETNAM folder on the host and launch it there with
 * Process.Start; JSON replies use data 0 for success and -1 for failure.
 */
using AutoMapper;
using TELRANOR.Model.Models;
using TELRANOR.Service;
using TELRANOR.Web.App_Start;
using TELRANOR.Web.Infrastructure.Core;
using TELRANOR.Web.Infrastructure.Extensions;
using TELRANOR.Web.Models;
using Ionic.Zip;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
namespace TELRANOR.Web.Controllers.Category
{
    /// <summary>
    /// Every action is marked [Authorize]. Each action except LoadAndSavePartial wraps its work in
    /// try/catch, so most failures end as an empty view or partial, or as JSON with data -1 and the
    /// exception text.
    /// </summary>
    public class LessonController : Controller
    {
        /// <summary>
        /// Injected services, kept for the controller's lifetime. The actions below read
        /// _userManager directly and never use the UserManager property.
        /// </summary>
        private ApplicationUserManager _userManager;
        private IMenuService _menuService;
        private IMenuGroupService _menuGroupService;
        private IApplicationGroupService _applicationGroupService;
        private IEmployeeService _employeeService;
        private ICourseService _courseService;
        private IGradeService _gradeService;
        private IGradeGroupService _gradeGroupService;
        private ITopicService _topicService;
        private IFileService _fileService;
        private ITypeLessonPlanService _typeLessonPlanService;
        private ITypeBookService _typeBookService;
        private IFileBookService _fileBookService;
        /// <summary>
        /// AutoMapper instance that turns entity lists into the view-model lists stored in session.
        /// </summary>
        private readonly IMapper _mapper;
        public LessonController(ApplicationUserManager userManager, IMenuService menuService, IMenuGroupService menuGroupService, IApplicationGroupService applicationGroupService,
            IEmployeeService employeeService, ICourseService courseService, IGradeService gradeService, IGradeGroupService gradeGroupService, ITopicService topicService, IFileService fileService,
            IMapper mapper,ITypeLessonPlanService typeLessonPlanService,ITypeBookService typeBookService, IFileBookService fileBookService)
        {
            _userManager = userManager;
            _menuService = menuService;
            _menuGroupService = menuGroupService;
            _applicationGroupService = applicationGroupService;
            _employeeService = employeeService;
            _courseService = courseService;
            _gradeService = gradeService;
            _gradeGroupService = gradeGroupService;
            _topicService = topicService;
            _fileService = fileService;
            _typeLessonPlanService = typeLessonPlanService;
            _typeBookService = typeBookService;
            _mapper = mapper;
            _fileBookService = fileBookService;
        }
        public ApplicationUserManager UserManager
        {
            get
            {
                // Uses the injected manager when present and otherwise resolves one from the OWIN
                // context of the current request.
                return _userManager ?? HttpContext.GetOwinContext().GetUserManager<ApplicationUserManager>();
            }
            private set
            {
                _userManager = value;
            }
        }
        /// <summary>
        /// Builds the lesson page for bookId. On any exception it clears the session caches, signs
        /// the user out, expires the Course cookie and redirects to SignIn, so bad data can end the
        /// login.
        /// </summary>
        [Authorize]
        public async Task<ActionResult> Index(int bookId)
        {
            try
            {
                if (User.Identity.IsAuthenticated)
                {
                    var user = await _userManager.FindByNameAsync(User.Identity.Name);
                    if (user != null)
                    {
                        // Menus are cached per session and rebuilt only when either cached list is
                        // null, for example after the catch block below clears them.
                        if (SessionHelper.MenuGlobal == null || SessionHelper.MenuGroupGlobal == null)
                        {
                            // A user with no groups passes an empty id list, so the menu query
                            // runs with no group ids.
                            var groups = _applicationGroupService.GetListGroupByUserId(user.Id);
                            List<int> listIdGroup = new List<int>();
                            if (groups.Count() > 0)
                            {
                                listIdGroup = groups.Select(x => x.ID).ToList();
                            }

                            // Menu
                            var menus = _menuService.GetListMenuByListGroupId(listIdGroup);
                            var menuViews = _mapper.Map<IEnumerable<Menu>, IEnumerable<MenuViewModel>>(menus);


                            List<MenuGroup> menuGroups = new List<MenuGroup>();
                            if (menuViews.Count() > 0)
                            {
                                // Groups are collected from the menus themselves and deduplicated
                                // with the entity's default equality. With no menus the list stays
                                // empty.
                                menuGroups = menus.Select(x => x.MenuGroup).Distinct().ToList();
                            }
                            var menuGroupViews = _mapper.Map<List<MenuGroup>, List<MenuGroupViewModel>>(menuGroups);
                            SessionHelper.MenuGlobal = menuViews.ToList();
                            SessionHelper.MenuGroupGlobal = menuGroupViews;
                        }

                        // The employee profile is also cached once per session. It is skipped when
                        // the account's EmployeeId matches no employee, so Information stays null.
                        if (SessionHelper.Information == null)
                        {
                            var emp = _employeeService.GetById(user.EmployeeId);
                            if (emp != null)
                            {
                                var LsGradeGroup = _gradeGroupService.GetListGradeGroupUserId(user.Id);
                                var LsGradeGroupViewModel = _mapper.Map<IEnumerable<GradeGroup>, IEnumerable<GradeGroupViewModel>>(LsGradeGroup);

                                var LsCourse = _courseService.GetListCourseByUserId(user.Id);
                                var LsCourseViewModel = _mapper.Map<IEnumerable<Course>, IEnumerable<CourseViewModel>>(LsCourse);
                                // The first course of the user's list becomes the selected course.
                                // The cookie lasts 8 hours and is what LoadLesson and the block
                                // below read.
                                if (LsCourseViewModel.Count() > 0)
                                {
                                    HttpCookie cookie = new HttpCookie("Course", LsCourseViewModel.ToList()[0].ID.ToString());
                                    cookie.Expires = DateTime.Now.AddHours(8);
                                    Response.Cookies.Add(cookie);
                                }

                                var LsGrade = _gradeService.GetListGradeUserId(user.Id);
                                var LsGradeViewModel = _mapper.Map<IEnumerable<Grade>, IEnumerable<GradeViewModel>>(LsGrade);

                                // Snapshot of the employee plus their grade groups, courses and
                                // grades. Later requests read it from session, not from the
                                // services.
                                SessionHelper.Information = new EmployeeGlobal
                                {
                                    ID = emp.ID,
                                    Code = emp.Code,
                                    FullName = emp.FullName,
                                    Male = emp.Male,
                                    BirthDay = emp.BirthDay,
                                    PhoneNumber = emp.PhoneNumber,
                                    Email = emp.Email,
                                    EditorLink = emp.EditorLink,
                                    GradeGroups = LsGradeGroupViewModel.ToList(),
                                    Courses = LsCourseViewModel.ToList(),
                                    Grades = LsGradeViewModel.ToList()
                                };

                            }

                        }
                    }
                }

                // The lesson list and filters are built only when a Course cookie is present.
                // Without one the view gets no lesson data.
                if (System.Web.HttpContext.Current.Request.Cookies["Course"] != null)
                {
                    List<TypeLessonPlan> typeLessonPlans = _typeLessonPlanService.GetAllTypeLessonPlans().ToList();
                    var book = _typeBookService.GetTypeBook(bookId);
                    // The cookie value must parse as an int. A non-numeric value throws here,
                    // which sends the user through the sign-out path in the catch block.
                    var dataLesson = _fileBookService.GetAllByCourse(int.Parse(System.Web.HttpContext.Current.Request.Cookies["Course"].Value), bookId);
                    if (dataLesson.Count() > 0)
                    {
                        // ViewBag.DataLesson is set only for a non-empty result, so the view must
                        // handle a null value.
                        ViewBag.DataLesson = dataLesson.OrderByDescending(x => x.CreateDate).ToList();
                    }
                    // A synthetic type with ID 0 is inserted at position 0, so it is shown first
                    // in the filter ahead of the real lesson-plan types.
                    TypeLessonPlan tlp = new TypeLessonPlan();
                    tlp.ID = 0;
                    tlp.Name = "Tất cả";
                    typeLessonPlans.Insert(0, tlp);
                    ViewBag.TypeFilterData = typeLessonPlans;
                    ViewBag.NameBook = book;
                    ViewBag.BookId = bookId;
                }
                // The layout's course filter lists all active courses, not only the user's own. It
                // is filled only when the cached profile has at least one course.
                if (SessionHelper.Information != null && SessionHelper.Information.Courses != null && SessionHelper.Information.Courses.Count() > 0)
                {
                    var courses = _courseService.GetAllByActive(true).ToList();
                    if (courses.Count() > 0)
                    {
                        ViewBag.CourseFilterLayoutData = courses;
                    }
                }
                ViewBag.Menu = "Lesson";
                return View();
            }
            catch (Exception ex)
            {
                // Resets all per-session state so the next login rebuilds menus and profile from
                // scratch.
                SessionHelper.Information = null;
                SessionHelper.MenuGlobal = null;
                SessionHelper.MenuGroupGlobal = null;
                HttpContext.GetOwinContext().Authentication.SignOut();
                if (System.Web.HttpContext.Current.Request.Cookies["Course"] != null)
                {
                    // The cookie is expired by sending a replacement with a date one day in the
                    // past.
                    HttpCookie cookieC = new HttpCookie("Course");
                    cookieC.Expires = DateTime.Now.AddDays(-1);
                    Response.Cookies.Add(cookieC);
                }
                return RedirectToAction("SignIn", "Account");
            }

        }
        
        /// <summary>
        /// Renders the editor partial. It sets LinkExist and EditorLink only when the employee's
        /// stored EditorLink is longer than 5 characters, so shorter or null links render the
        /// partial without a link.
        /// </summary>
        [Authorize]
        public async Task<ActionResult> LoadEditorGoogle()
        {
            try
            {
                var user = await _userManager.FindByNameAsync(User.Identity.Name);
                if (user == null)
                {
                    return PartialView("ContentEditorGoogle");
                }
                var emp = _employeeService.GetById(user.EmployeeId);
                if (emp != null && emp.EditorLink != null)
                {
                    if (emp.EditorLink.Length > 5)
                    {
                        ViewBag.LinkExist = true;
                        ViewBag.EditorLink = emp.EditorLink;
                    }
                }
                
                return PartialView("ContentEditorGoogle");
            }
            catch (Exception ex)
            {
                return PartialView("ContentEditorGoogle");
            }
        }
        /// <summary>
        /// Same partial flow as LoadEditorGoogle, but the link comes from the request, and any
        /// non-empty string is accepted.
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
        /// Passes the lesson upload path plus url to the view as FileData, with no check that the
        /// file exists.
        /// </summary>
        [Authorize]
        public ActionResult ViewFilePage(string url)
        {
            try
            {
                ViewBag.FileData = "/Content/Upload/Lesson/" + url;
                return View();
            }
            catch (Exception ex)
            {
                return View();
            }
        }
        /// <summary>
        /// Copies an uploaded file into a GDVIETNAM folder on the machine running the site and
        /// opens it there. When a copy with the same name already exists, it returns isExist true
        /// with path, name and category so the client can decide and call LoadFileAgain.
        /// </summary>
        [Authorize]
        public async Task<ActionResult> LoadFile(int category, string name)
        {
            try
            {
                // Keeps only the file-name part of name, so any directory portion sent by the
                // client is dropped before combining.
                name = Path.GetFileName(name);
                // category indexes FunctionHelper.nameFolder to pick the upload subfolder. An
                // index outside that table throws and is returned as data -1 with the exception
                // message.
                string existingFile = System.IO.Path.Combine(Server.MapPath("~/Content/Upload/" + FunctionHelper.nameFolder[category] + "/"), name);
                if (category == (int)FunctionHelper.Category.TeacherPowerpoint)
                {
                    existingFile = System.IO.Path.Combine(Server.MapPath("~/Content/Upload/" + FunctionHelper.nameFolder[category] + "/"), name);
                }
                if (System.IO.File.Exists(existingFile))
                {
                    // The base folder is FunctionHelper.folderSave when that directory exists, and
                    // otherwise the Personal folder of the account the site runs under.
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    if (Directory.Exists(FunctionHelper.folderSave))
                    {
                        path = FunctionHelper.folderSave;
                    }
                    string folder = path + "\\GDVIETNAM";
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    string copyPath = Path.Combine(folder, name);
                    // An existing copy is never overwritten here; the reply carries its full path
                    // so the client can pass it back as pathOld.
                    if (System.IO.File.Exists(copyPath))
                    {
                        return Json(new { data = 0, message = "Đã tồn tại tập tin cùng tên", isExist = true, path = copyPath, name = name, category = category }, JsonRequestBehavior.AllowGet);
                    }
                    // Source and destination streams are disposed before Process.Start, so the
                    // launched program does not find the copy still locked by this request.
                    using (FileStream SourceStream = System.IO.File.Open(existingFile, FileMode.Open))
                    {
                        using (FileStream DestinationStream = System.IO.File.Create(Path.Combine(folder, name)))
                        {
                            await SourceStream.CopyToAsync(DestinationStream);
                        }
                    }
                    // Process.Start opens the copy with the host's default handler for its
                    // extension, on the server machine, not in the browser.
                    Process.Start(copyPath ?? "");
                    return Json(new { data = 0, message = "Thao tác thành công", isExist = false }, JsonRequestBehavior.AllowGet);
                }
                return Json(new { data = -1, message = "Chưa tìm thấy tập tin này" }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return Json(new { data = -1, message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Follow-up to a LoadFile reply with isExist true. When next is false it opens the
        /// existing copy at pathOld. When next is true it copies the source again over that copy
        /// and opens it.
        /// </summary>
        [Authorize]
        public async Task<ActionResult> LoadFileAgain(int categoryRoot, string nameRoot, string pathOld, bool next)
        {
            try
            {
                if (!next)
                {
                    string pathSave = Directory.Exists(FunctionHelper.folderSave) ? FunctionHelper.folderSave : Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    // pathOld is opened only if its full path lies inside the GDVIETNAM folder,
                    // compared without case. With pathSave D:\Save the prefix is
                    // D:\Save\GDVIETNAM\, so D:\Save\GDVIETNAM\a.pptx passes, while
                    // D:\Save\GDVIETNAMX\a.pptx fails because of the trailing separator.
                    if (!string.IsNullOrEmpty(pathOld) && Path.GetFullPath(pathOld).StartsWith(Path.GetFullPath(pathSave + "\\GDVIETNAM") + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase) && System.IO.File.Exists(pathOld))
                    {
                        Process.Start(pathOld ?? "");
                        return Json(new { data = 0, message = "Thao tác thành công" }, JsonRequestBehavior.AllowGet);
                    }
                    return Json(new { data = -1, message = "Không tồn tại tập tin này" }, JsonRequestBehavior.AllowGet);
                }
                // Same name handling as LoadFile: only the file-name part is kept before combining
                // with the upload folder.
                nameRoot = Path.GetFileName(nameRoot);
                string existingFile = System.IO.Path.Combine(Server.MapPath("~/Content/Upload/" + FunctionHelper.nameFolder[categoryRoot] + "/"), nameRoot);
                if (categoryRoot == (int)FunctionHelper.Category.TeacherPowerpoint)
                {
                    existingFile = System.IO.Path.Combine(Server.MapPath("~/Content/Upload/" + FunctionHelper.nameFolder[categoryRoot] + "/"), nameRoot);
                }
                if (System.IO.File.Exists(existingFile))
                {
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    if (Directory.Exists(FunctionHelper.folderSave))
                    {
                        path = FunctionHelper.folderSave;
                    }
                    string folder = path + "\\GDVIETNAM";
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    string copyPath = Path.Combine(folder, nameRoot);
                    // File.Create truncates an existing file, so the earlier copy is replaced by a
                    // fresh one from the upload folder.
                    using (FileStream SourceStream = System.IO.File.Open(existingFile, FileMode.Open))
                    {
                        using (FileStream DestinationStream = System.IO.File.Create(Path.Combine(folder, nameRoot)))
                        {
                            await SourceStream.CopyToAsync(DestinationStream);
                        }
                    }
                    Process.Start(copyPath ?? "");
                    return Json(new { data = 0, message = "Thao tác thành công" }, JsonRequestBehavior.AllowGet);
                }
                return Json(new { data = -1, message = "Chưa tìm thấy tập tin này" }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return Json(new { data = -1, message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }
        [Authorize]
        public ActionResult LoadTemplateLesson(int course, string search, bool all)
        {
            try
            {
                List<TELRANOR.Model.Models.File> files = new List<TELRANOR.Model.Models.File>();
                if (files.Count() > 0)
                {
                    ViewBag.DataTemplateLesson = files;
                }
                return PartialView("ContentTemplatePartital");
            }
            catch (Exception ex)
            {
                return PartialView("ContentTemplatePartital");
            }
        }
        /// <summary>
        /// Saves the first posted file as an image under Content/Thumbnail and returns only the
        /// generated file name in path. Extra posted files are ignored.
        /// </summary>
        [Authorize]
        public ActionResult UploadAvatar()
        {
            try
            {
                var files = Request.Files;
                if (files.Count != 0)
                {
                    HttpPostedFileBase file = files[0];
                    string endFile = Path.GetExtension(file.FileName);
                    // The stored name is avatarGDVN, a random number from 0 to 999, a dash, a new
                    // GUID and the original extension. The GUID makes a name clash practically
                    // impossible.
                    int newnumber = new Random().Next(0, 1000);
                    string newfilename = "avatarGDVN" + newnumber.ToString() + "-" + Guid.NewGuid().ToString() + endFile;
                    string[] extensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };
                    // The extension is lower-cased before lookup, so .PNG and .png are both
                    // accepted. A file without an extension yields an empty string and is
                    // rejected.
                    if (Array.IndexOf(extensions, Path.GetExtension(file.FileName).ToLower()) != -1)
                    {
                        string dirThumbnail = Server.MapPath("~/Content/Thumbnail/");
                        if (!Directory.Exists(dirThumbnail))
                        {
                            Directory.CreateDirectory(dirThumbnail);
                        }
                        var newpath = Path.Combine(Server.MapPath("~/Content/Thumbnail/"), newfilename);
                        file.SaveAs(newpath);
                        return Json(new { data = 0, message = "Thành công" , path = newfilename }, JsonRequestBehavior.AllowGet);
                    }
                    return Json(new { data = -1, message = "Vui lòng chọn hình ảnh" }, JsonRequestBehavior.AllowGet);
                }
                return Json(new { data = -1, message = "Vui lòng chọn tập tin cần tải lên" }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return Json(new { data = -1, message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Stores each posted file under Content/Upload/Lesson and adds one FileBook record per
        /// file. Form fields name, course, typebook, typelesson and avatar apply to every file, and
        /// the reply reports how many succeeded plus per-file messages.
        /// </summary>
        [Authorize]
        public async Task<ActionResult> UploadFiles()
        {
            try
            {
                var name = Request.Form["name"];
                var course = Request.Form["course"];
                var typeBook = Request.Form["typebook"];
                var typeLesson = Request.Form["typelesson"];
                // The account and its employee record must both exist before any file is read;
                // otherwise the reply is data -1 with no count.
                var user = await _userManager.FindByNameAsync(User.Identity.Name);
                if (user == null)
                {
                    return Json(new { data = -1, message = "Chưa tồn tại thông tin tài khoản" }, JsonRequestBehavior.AllowGet);
                }
                var emp = _employeeService.GetById(user.EmployeeId);
                if (emp == null)
                {
                    return Json(new { data = -1, message = "Chưa tồn tại thông tin người dùng" }, JsonRequestBehavior.AllowGet);
                }
                string avatar = Request.Form["avatar"];
                var files = Request.Files;
                int countS = 0;
                string MESS = "";
                if (files.Count != 0)
                {
                    for (int i = 0; i < files.Count; i++)
                    {
                        // With several files, each title gets a 1-based suffix. For example name
                        // "Unit 3" with two files gives "Unit 3 1" and "Unit 3 2"; a single file
                        // keeps "Unit 3".
                        string newName = name;
                        if (files.Count > 1)
                        {
                            newName = name + " " + (i+1).ToString();
                        }
                        HttpPostedFileBase file = files[i];
                        string fileName = file.FileName;
                        double fileSize = file.ContentLength;
                        string endFile = Path.GetExtension(file.FileName);
                        int newnumber = new Random().Next(0, 1000);
                        string newfilename = "fileGDVN" + newnumber.ToString() + "-" + Guid.NewGuid().ToString() + endFile;


                        string[] extensions = { ".mp3", ".wma", ".wav", ".flac", ".aac", ".ogg", ".aiff" };
                        string[] extensionImg = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };
                        string[] extensionVideos = { ".avi", ".flv", ".wmv", ".mov", ".mp4", ".mpeg", ".divx", ".3gp" };
                        string[] extensionPowers = { ".pptx", ".pptm", ".ppt", ".potx", ".potm", ".pot", ".ppsx", ".ppsm", ".pps" };
                        string[] extensionExcels = { ".xls", ".xlsm", ".xlsx", ".xlt", ".xltm", ".xltx", ".xla", ".xll", ".xlm" };
                        string[] extensionWords = { ".pdf", ".doc", ".docx" };

                        // A file passes this check only if its extension is in the PowerPoint list
                        // or in the pdf/doc/docx list. Every other extension, including audio,
                        // image, video and Excel, gets a message and is skipped.
                        if (Array.IndexOf(extensions, Path.GetExtension(file.FileName).ToLower()) != -1 || Array.IndexOf(extensionImg, Path.GetExtension(file.FileName).ToLower()) != -1 || Array.IndexOf(extensionVideos, Path.GetExtension(file.FileName).ToLower()) != -1 || Array.IndexOf(extensionExcels, Path.GetExtension(file.FileName).ToLower()) != -1 || !extensionPowers.Concat(extensionWords).Contains(Path.GetExtension(file.FileName).ToLower()))
                        {
                            MESS = MESS + "Tập tin: " + fileName + ": Không thuộc định dạng cho phép tải lên <br>";
                        }
                        else
                        {
                            // typelesson 1 also rejects PowerPoint files, leaving only
                            // pdf/doc/docx. The check for 3 below rejects pdf/doc/docx, leaving
                            // only PowerPoint. A non-numeric typelesson throws and ends the whole
                            // request with the exception text, after any earlier files were
                            // already saved.
                            if (int.Parse(typeLesson) == 1 && Array.IndexOf(extensionPowers, Path.GetExtension(file.FileName).ToLower()) != -1)
                            {
                                MESS = MESS + "Tập tin: " + fileName + ": Không thuộc định dạng cho phép tải lên <br>";
                                continue;
                            }
                            if (int.Parse(typeLesson) == 3 && Array.IndexOf(extensionWords, Path.GetExtension(file.FileName).ToLower()) != -1)
                            {
                                MESS = MESS + "Tập tin: " + fileName + ": Không thuộc định dạng cho phép tải lên <br>";
                                continue;
                            }

                            string dir = Server.MapPath("~/Content/Upload/Lesson/");
                            if (!Directory.Exists(dir))
                            {
                                Directory.CreateDirectory(dir);
                            }
                            var newpath = Path.Combine(Server.MapPath("~/Content/Upload/Lesson/"), newfilename);
                            // The file is written to disk before the record is added, so a failed
                            // Add leaves the file in the folder with no FileBook pointing to it.
                            file.SaveAs(newpath);
                            // Path holds only the generated file name. Readers such as
                            // LoadRichText and ViewFilePage prepend /Content/Upload/Lesson/
                            // themselves.
                            TELRANOR.Model.Models.FileBook itemFile = new TELRANOR.Model.Models.FileBook()
                            {
                                Name = newName,
                                Size = fileSize,
                                TypeBookId = int.Parse(typeBook),
                                Path = newfilename,
                                CourseId = int.Parse(course),
                                PreviewImage = avatar,
                                Active = true,
                                TypeLessonId = int.Parse(typeLesson),
                                CreateBy = User.Identity.Name,
                                ActiveBy = User.Identity.Name,
                            };
                            var resultF = _fileBookService.Add(itemFile);
                            if (resultF.Status)
                            {
                                countS++;
                            }
                            else
                            {
                                // The service's failure text is appended per file, and the loop
                                // continues with the next file.
                                MESS = MESS + "Tập tin: " + fileName + ": " + resultF.Notication + "<br>";
                            }
                        }
                    }
                }
                else
                {
                    return Json(new { data = -1, message = "Vui lòng chọn tập tin cần tải lên", count=0 }, JsonRequestBehavior.AllowGet);
                }
                // One success out of several files is enough for data 0. MESS then still lists the
                // files that were rejected, joined with <br>.
                if (countS > 0)
                {
                    return Json(new { data = 0, message = MESS, count = countS }, JsonRequestBehavior.AllowGet);
                }
                return Json(new { data = -1, message = MESS, count = 0 }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return Json(new { data = -1, message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Sets DocumentUrl only when url is longer than 2 characters and the file exists under the
        /// lesson folder. The partial is returned in every case, so the view must handle a missing
        /// DocumentUrl.
        /// </summary>
        [Authorize]
        public ActionResult LoadRichText(string url)
        {
            try
            {
                if (url != null && url.Length > 2)
                {
                    var link = "/Content/Upload/Lesson/" + url;

                    if (System.IO.File.Exists(Server.MapPath("~/Content/Upload/Lesson/" + url)))
                    {
                        ViewBag.DocumentUrl = link;
                        return PartialView("ContentRichTextPartital");
                    }
                    return PartialView("ContentRichTextPartital");


                }
                
                return PartialView("ContentRichTextPartital");
            }
            catch (Exception ex)
            {
                return PartialView("ContentRichTextPartital");
            }
        }
        [Authorize]
        public ActionResult LoadAndSavePartial()
        {
            return PartialView("LoadAndSavePartial");
        }
        /// <summary>
        /// Reloads the lesson list for the course in the Course cookie, filtered by book and
        /// lesson-plan type. It uses the search variant only when search is non-empty.
        /// </summary>
        [Authorize]
        public ActionResult LoadLesson(int bookid,int type, string search)
        {
            try
            {
                List<TELRANOR.Model.Models.FileBook> dataLesson = new List<TELRANOR.Model.Models.FileBook>();
                if (search != null && search.Length > 0)
                {
                    // A missing Course cookie throws a NullReferenceException here, and a
                    // non-numeric value throws a FormatException. Either way the catch block
                    // returns the partial with no data.
                    dataLesson = _fileBookService.GetByCourseTypeBookTypeLessonPlanAndSearch(int.Parse(System.Web.HttpContext.Current.Request.Cookies["Course"].Value), bookid, type, search).ToList();
                }
                else
                {
                    dataLesson = _fileBookService.GetByCourseTypeBookTypeLessonPlan(int.Parse(System.Web.HttpContext.Current.Request.Cookies["Course"].Value), bookid, type).ToList();
                }

                if (dataLesson.Count() > 0)
                {
                    ViewBag.DataLesson = dataLesson.OrderByDescending(x => x.CreateDate).ToList();
                }
                return PartialView("ContentLessonPartital");
            }
            catch (Exception ex)
            {
                return PartialView("ContentLessonPartital");
            }
        }
        // Đổi bộ lọc lớp học
        [Authorize]
        public ActionResult SetCourseFilter(int course, int bookid)
        {
            try
            {
                // Replaces the selected course for the next 8 hours, then returns that course's
                // lessons for the book without any type or search filter.
                HttpCookie cookie = new HttpCookie("Course", course.ToString());
                cookie.Expires = DateTime.Now.AddHours(8);
                Response.Cookies.Add(cookie);

                IEnumerable<TELRANOR.Model.Models.FileBook> dataLesson = _fileBookService.GetAllByCourse(course, bookid);
                if (dataLesson.Count() > 0)
                {
                    ViewBag.DataLesson = dataLesson.OrderByDescending(x => x.CreateDate).ToList();
                }
                return PartialView("ContentLessonPartital");
            }
            catch (Exception ex)
            {
                return PartialView("ContentLessonPartital");
            }
        }
    }
}
