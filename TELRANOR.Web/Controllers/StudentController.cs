/*
 * Manages a school's students for an ASP.NET MVC front end. It lists students per class, adds and
 * edits them one at a time or by Excel import, moves them between classes, and promotes a whole
 * class to the next number in the following school year. Grid and combobox actions return partial
 * views filled through ViewBag, while the actions that change data answer with JSON holding code 0
 * on success or -1 on failure, plus a mesasge text. A student belongs to a class only through a
 * StudentGrade link, so adding, moving, hiding and promoting all create or rewrite such links
 * beside the Student row. Row actions re-render the grid through GridStudentPartial and pass any
 * error in ViewData["EditError"].
 */
using AutoMapper;
using TELRANOR.Model.Abstract;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;
using TELRANOR.Service;
using TELRANOR.Web.Models;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace TELRANOR.Web.Controllers
{
    public class StudentController : Controller
    {
        /// <summary>
        /// Every service is assigned only in the constructor and never replaced afterwards; every
        /// action reads and writes through these fields.
        /// </summary>
        private IStudentService _studentService;
        private IProvinceService _provinceService;
        private IWardService _wardService;
        private IDistrictService _districtService;
        private IStudentGradeService _studentGradeService;
        private IScoreService _scoreService;
        private IGradeService _gradeService;
        private IGradeGroupService _gradeGroupService;
        private ICourseService _courseService;
        private IScholasticService _scholasticService;
        /// <summary>
        /// Used only by GridStudentPartial, to turn Student entities into StudentViewModel rows for
        /// the grid.
        /// </summary>
        private readonly IMapper _mapper;

        /// <summary>
        /// Takes every service from the dependency container; the parameter order differs from the
        /// field order, so each assignment below matches by name, not by position.
        /// </summary>
        public StudentController(IStudentService studentService, IProvinceService provinceService,
            IScoreService scoreService,
            IWardService wardService, IDistrictService districtService, IGradeService gradeService,
            IScholasticService scholasticService, IGradeGroupService gradeGroupService,
            IStudentGradeService studentGradeService, ICourseService courseService, IMapper mapper)
        {
            _studentService = studentService;
            _provinceService = provinceService;
            _wardService = wardService;
            _districtService = districtService;
            _studentGradeService = studentGradeService;
            _scoreService = scoreService;
            _gradeService = gradeService;
            _gradeGroupService = gradeGroupService;
            _scholasticService = scholasticService;
            _courseService = courseService;
            _mapper = mapper;
        }

        // GET: Student
        [Session]
        [Authorize]
        public ActionResult Index()
        {
            // Menu key that the view receives for this page.
            ViewBag.Menu = "Student";

            // Only active school years feed the filter; the last one returned becomes the default
            // selection below, so the service's ordering decides which year the page opens on.
            IEnumerable<Scholastic> scholastics = _scholasticService.GetAllByActive(true);

            ViewBag.ScholasticFilter = scholastics.ToList();
            IEnumerable<GradeGroup> gradeGroups = _gradeGroupService.GetAllByActive(true);

            ViewBag.GradeGroupData = gradeGroups.ToList();
            // The null-conditional gives null instead of throwing when no active grade group
            // exists.
            ViewBag.FristGradeGroupData = gradeGroups.FirstOrDefault()?.ID;
            List<Grade> grades = _gradeService.GetAllByActive(true).ToList();
            // With no active school year, ScholasticFilterID, SubClassFilterData and DataGrade are
            // never set, and the view must cope with their absence.
            if (scholastics.Count() > 0)
            {
                int id = scholastics.LastOrDefault().ID;
                ViewBag.ScholasticFilterID = id;
                // The same query runs twice: this copy stays in service order for DataGrade, and
                // the next is sorted by Number so the sub-class filter lists, for example, class 6
                // before class 10.
                IEnumerable<Grade> scholasticGrades = _gradeService.GetAllByScholastic(id);
                IEnumerable<Grade> sortedGrades = _gradeService.GetAllByScholastic(id);
                ViewBag.SubClassFilterData = sortedGrades.OrderBy(x => x.Number).ToList();
                ViewBag.DataGrade = scholasticGrades.ToList();
            }

            // GradeImport is set only when at least one active class exists; LoadGradeData fills
            // the same key with the same rule.
            if (grades.Count() > 0)
            {
                ViewBag.GradeImport = grades;
            }

            return View();
        }

        /// <summary>
        /// Renders the student grid for one class. The province, ward and district lists go to
        /// ViewBag, and the students of gradeid are mapped to view models as the grid model.
        /// </summary>
        [Authorize]
        public ActionResult GridStudentPartial(int gradeid, bool active)
        {
            try
            {
                IEnumerable<Province> provinces = _provinceService.GetAllByActive(true);
                IEnumerable<Ward> wards = _wardService.GetAllByActive(true);
                IEnumerable<District> districts = _districtService.GetAllByActive(true);

                ViewBag.District = districts.ToList();
                ViewBag.Ward = wards.ToList();
                ViewBag.Province = provinces.ToList();
                IEnumerable<Student> students = _studentService.GetAllByGrade(gradeid);
                var studentViewModels = _mapper.Map<IEnumerable<Student>, IEnumerable<StudentViewModel>>(students);
                return PartialView("GridStudentPartial", studentViewModels);
            }
            catch (Exception ex)
            {
                // On any failure the partial is still rendered, without a model, and the message
                // goes to ViewData["EditError"]. RemoveData, ActiveData and EditModesDeletePartial
                // also set this key before calling here to show their own errors.
                ViewData["EditError"] = ex.Message;
            }
            return PartialView("GridStudentPartial");
        }

        [Authorize]
        public ActionResult ComboboxProvincePartital()
        {
            // First step of the address cascade: provinces, then districts of the chosen province,
            // then wards of the chosen district. Exceptions are swallowed and the partial renders
            // without a model.
            try
            {
                IEnumerable<Province> provinces =
                    _provinceService.GetAllByActive(true);
                return PartialView("ComboboxProvincePartital", provinces.ToList());
            }
            catch (Exception)
            {
            }

            return PartialView("ComboboxProvincePartital");
        }

        [Authorize]
        public ActionResult ComboboxDistrictPartital(int province)
        {
            try
            {
                // Districts are narrowed to the province ID sent by the client.
                IEnumerable<District>
                    districts = _districtService.GetByProvince(province);
                return PartialView("ComboboxDistrictPartital", districts.ToList());
            }
            catch (Exception)
            {
            }

            return PartialView("ComboboxDistrictPartital");
        }

        [Authorize]
        public ActionResult ComboboxWardPartital(int district)
        {
            try
            {
                // Wards are narrowed to the district ID, completing the province to district to
                // ward chain.
                IEnumerable<Ward> wards = _wardService.GetAllByDistrict(district);
                return PartialView("ComboboxWardPartital", wards.ToList());
            }
            catch (Exception)
            {
            }

            return PartialView("ComboboxWardPartital");
        }

        /// <summary>
        /// Creates one student from the form and links it to the class gradeid. birthDay must match
        /// dd/MM/yyyy exactly, with two-digit day and month and a four-digit year; any other shape
        /// throws FormatException, which the catch below returns as the mesasge.
        /// </summary>
        [HttpPost]
        public ActionResult AddData(string studentCode, string fullName, int male, string birthDay, string phoneNumber, int province, int district,
            int ward, string street, int gradeid)
        {
            try
            {
                DateTime d = DateTime.ParseExact(birthDay, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                // Both duplicate checks run before any write. A matching code, or the same full
                // name with the same birthday, rejects the request with code -1 and stores
                // nothing; when both match, the code message wins.
                Student studentByCode = _studentService.GetByCode(studentCode);
                Student studentByFullNameAndBirthday = _studentService.GetByFullNameAndBirthday(fullName, d);
                if (studentByCode != null)
                {
                    return Json(new
                    {
                        code = -1,
                        mesasge = $"Đã tồn tại mã định danh Bộ TELRANOR&ĐT học sinh: {studentCode}"
                    }, JsonRequestBehavior.DenyGet);
                }
                if (studentByFullNameAndBirthday != null)
                {
                    return Json(new
                    {
                        code = -1,
                        mesasge = $"Đã tồn tại thông tin học sinh"
                    }, JsonRequestBehavior.DenyGet);
                }
                // The name is stored upper-cased and trimmed; male equal to 1 means male, and any
                // other integer is stored as female.
                Student student = new Student
                {
                    Code = studentCode,
                    FullName = fullName.ToUpper().Trim(),
                    Male = male == 1,
                    BirthDay = d,
                    PhoneNumber = phoneNumber,
                    ProvinceId = province,
                    DistrictId = district,
                    WardId = ward,
                    Street = street,
                    CreateBy = User.Identity.Name
                };
                // Result.ID carries the new student's key, which is used next to build the class
                // link.
                Result result = _studentService.Add(student);

                if (result.Status)
                {
                    StudentGrade studentGrade = new StudentGrade()
                    {
                        StudentId = result.ID,
                        GradeId = gradeid,
                        CreateBy = User.Identity.Name,
                        ActiveBy = User.Identity.Name
                    };

                    // Student and link are written in two separate calls. If the link fails, the
                    // student just added is deleted again so it is not left without a class, and
                    // the link's Notication is returned.
                    Result resultGrade = _studentGradeService.Add(studentGrade);
                    if (resultGrade.Status)
                    {
                        return Json(new
                        {
                            code = 0,
                            mesasge = $"Thêm mới thành công"
                        }, JsonRequestBehavior.DenyGet);
                    }
                    _studentService.Delete(result.ID);
                    return Json(new
                    {
                        code = -1,
                        mesasge = resultGrade.Notication
                    }, JsonRequestBehavior.DenyGet);
                }
                return Json(new
                {
                    code = -1,
                    mesasge = result.Notication
                }, JsonRequestBehavior.DenyGet);

            }
            catch (Exception exception)
            {
                // Any exception, including a badly formatted birthday, becomes code -1 with the
                // exception message.
                return Json(new
                {
                    code = -1,
                    mesasge = exception.Message
                }, JsonRequestBehavior.DenyGet);
            }
        }

        /// <summary>
        /// Updates an existing student by id. The duplicate checks ignore the student's own row, so
        /// keeping the same code, or the same name and birthday, is allowed, while matching another
        /// student's is rejected.
        /// </summary>
        [HttpPost]
        public ActionResult EditData(int id, string studentCode, string fullName, int male, string birthDay, string phoneNumber, int province, int district,
                int ward, string street)
        {
            try
            {
                Student student = _studentService.GetById(id);
                if (student != null)
                {
                    // Parsed only after the student is found, with the same dd/MM/yyyy rule as
                    // AddData.
                    DateTime d = DateTime.ParseExact(birthDay, "dd/MM/yyyy", CultureInfo.InvariantCulture);

                    Student studentByCode = _studentService.GetByCode(studentCode);
                    Student studentByFullNameAndBirthday = _studentService.GetByFullNameAndBirthday(fullName, d);
                    if (studentByCode != null)
                    {
                        // Example: editing student 7 with code X passes if GetByCode(X) returns
                        // student 7, and fails if it returns student 9.
                        if (studentByCode.ID != student.ID)
                        {
                            return Json(new
                            {
                                code = -1,
                                mesasge = $"Đã tồn tại mã định danh Bộ TELRANOR&ĐT học sinh: {studentCode}"
                            }, JsonRequestBehavior.DenyGet);
                        }
                    }
                    if (studentByFullNameAndBirthday != null)
                    {
                        if (studentByFullNameAndBirthday.ID != student.ID)
                        {
                            return Json(new
                            {
                                code = -1,
                                mesasge = $"Đã tồn tại thông tin học sinh"
                            }, JsonRequestBehavior.DenyGet);
                        }
                    }
                    // Same encoding as AddData: the name is upper-cased and trimmed, and male 1 is
                    // male while anything else is female.
                    student.Code = studentCode;
                    student.FullName = fullName.ToUpper().Trim();
                    student.Male = male == 1 ? true : false;
                    student.BirthDay = d;
                    student.PhoneNumber = phoneNumber;
                    student.ProvinceId = province;
                    student.DistrictId = district;
                    student.WardId = ward;
                    student.Street = street;
                    student.UpdateBy = User.Identity.Name;

                    Result result = _studentService.Update(student);
                    if (result.Status)
                    {
                        // Runs only after the student row saved; it passes the new code, name and
                        // birthday for this student ID to the score service.
                        Result resultScore = _scoreService.UpdateInformationStudent(student.ID, student.Code, student.FullName, student.BirthDay, User.Identity.Name);
                        if (resultScore.Status)
                        {
                            return Json(new
                            {
                                code = 0,
                                mesasge = $"Cập nhật thành công"
                            }, JsonRequestBehavior.DenyGet);
                        }
                        // A failed score update still returns code 0, because the student row
                        // itself was saved; only the message differs.
                        return Json(new
                        {
                            code = 0,
                            mesasge = $"Cập nhật thông tin phần điểm không thành công"
                        }, JsonRequestBehavior.DenyGet);
                    }

                    return Json(new
                    {
                        code = -1,
                        mesasge = result.Notication
                    }, JsonRequestBehavior.DenyGet);
                }
                // Reached when GetById finds no student with this id.
                return Json(new
                {
                    code = -1,
                    mesasge = "Không tồn tại thông tin học sinh"
                }, JsonRequestBehavior.DenyGet);

            }
            catch (Exception exception)
            {
                return Json(new
                {
                    code = -1,
                    mesasge = exception.Message
                }, JsonRequestBehavior.DenyGet);
            }
        }

        /// <summary>
        /// Deletes the student record itself, not just its class link, then re-renders the grid for
        /// gradeid. A failed Result or an exception is shown through EditError on that same grid.
        /// </summary>
        [Authorize]
        public ActionResult RemoveData(int id, bool active, int gradeid)
        {
            try
            {
                Result result = _studentService.Delete(id);
                if (result.Status)
                {
                    return this.GridStudentPartial(gradeid, active);
                }
                ViewData["EditError"] = result.Notication;
                return this.GridStudentPartial(gradeid, active);
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return this.GridStudentPartial(gradeid, active);
            }
        }

        /// <summary>
        /// Reactivates a student, stamping the date and user, then re-renders the grid. An unknown
        /// id leaves sutdent null, so the first assignment throws and the catch reports it through
        /// EditError.
        /// </summary>
        [Authorize]
        public ActionResult ActiveData(int id, bool active, int gradeid)
        {
            try
            {
                Student sutdent = _studentService.GetById(id);

                sutdent.Active = true;
                sutdent.ActiveDate = DateTime.Now;
                sutdent.ActiveBy = User.Identity.Name;

                Result result = _studentService.Update(sutdent);
                if (result.Status)
                {
                    return this.GridStudentPartial(gradeid, active);
                }
                ViewData["EditError"] = result.Notication;
                return this.GridStudentPartial(gradeid, active);
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return this.GridStudentPartial(gradeid, active);
            }
        }

        /// <summary>
        /// Removes a student from one class by deactivating the StudentGrade link for
        /// studentViewModel.ID and gradeid. The student row and its links to other classes are
        /// untouched.
        /// </summary>
        [Authorize]
        public ActionResult EditModesDeletePartial(StudentViewModel studentViewModel, bool active, int gradeid)
        {
            try
            {
                StudentGrade studentGrade = _studentGradeService.GetByStudentAndGrade(studentViewModel.ID, gradeid);

                studentGrade.Active = false;


                studentGrade.ActiveDate = DateTime.Now;
                studentGrade.ActiveBy = User.Identity.Name;

                Result result = _studentGradeService.Update(studentGrade);
                if (result.Status)
                {
                    return this.GridStudentPartial(gradeid, active);
                }
                ViewData["EditError"] = result.Notication;
                return this.GridStudentPartial(gradeid, active);
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return this.GridStudentPartial(gradeid, active);
            }
        }

        /// <summary>
        /// Loads all class links of one student for the sub-class panel; with none, SubClassData
        /// stays unset and the partial renders without it.
        /// </summary>
        [Authorize]
        public ActionResult LoadSubClass(int id)
        {
            try
            {

                List<StudentGrade> studentGrades =
                _studentGradeService.GetAllByStudent(id).ToList();

                if (studentGrades.Count() > 0)
                {
                    List<StudentGrade> subclassData = studentGrades.ToList();
                    ViewBag.SubClassData = subclassData;
                }

                return PartialView("ContentSubClassPartial");
            }
            catch (Exception)
            {
            }
            return PartialView("ContentSubClassPartial");
        }

        /// <summary>
        /// Delivers the blank import template, returning code -1 when the file is missing. The
        /// connection check picks the route: offline, the JSON gives the site-relative path for the
        /// browser to fetch; online, the file is copied to a folder on the machine running this
        /// code and opened there.
        /// </summary>
        [Authorize]
        public async Task<ActionResult> DownloadTemplateStudentImport()
        {
            try
            {
                string fileName = "TemplateStudent.xlsx";
                string fileNameDown = "TemplateStudent";
                string path = Path.Combine(Server.MapPath("~/Content/Template/"), fileName);

                if (System.IO.File.Exists(path))
                {
                    var isConnected = CheckInternetConnection();
                    if (!isConnected)
                    {
                        return Json(new
                        {
                            code = 0,
                            mesasge = $"Thao tác thành công",
                            path = "/Content/Template/" + fileName
                        }, JsonRequestBehavior.DenyGet);
                    }

                    // The user's Personal folder is the default root; FunctionHelper.folderSave
                    // replaces it only when that directory already exists.
                    string saveRoot = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    if (Directory.Exists(FunctionHelper.folderSave))
                    {
                        saveRoot = FunctionHelper.folderSave;
                    }
                    //create folder if not exist
                    string folder = saveRoot + "\\GDVIETNAM";
                    // The subfolder is created on demand so the copy below has a target.
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    // A fresh GUID in the name makes each copy distinct, for example
                    // TemplateStudent followed by a 36-character GUID and .xlsx, so repeated
                    // downloads never overwrite an earlier copy.
                    var exportFileName = fileNameDown + Guid.NewGuid().ToString() + ".xlsx";
                    string fname = Path.Combine(folder, exportFileName);
                    // The using blocks close both streams before Process.Start, so the copy is
                    // complete when it is opened.
                    using (FileStream sourceStream = System.IO.File.OpenRead(path))
                    using (FileStream destinationStream = System.IO.File.Create(Path.Combine(folder, exportFileName)))
                        await sourceStream.CopyToAsync(destinationStream);

                    // Opens the copied file with its associated program on the machine running
                    // this code.
                    System.Diagnostics.Process.Start(fname);
                    return Json(new
                    {
                        code = 0,
                        mesasge = $"Thao tác thành công"
                    }, JsonRequestBehavior.DenyGet);
                }
                else
                {
                    return Json(new
                    {
                        code = -1,
                        mesasge = "Không tìm thấy tập tin mẫu trên hệ thống"
                    }, JsonRequestBehavior.DenyGet);
                }

            }
            catch (Exception ex)
            {
                return Json(new
                {
                    code = -1,
                    mesasge = ex.Message
                }, JsonRequestBehavior.DenyGet);
            }

        }

        /// <summary>
        /// Creates a class in a school year under a grade group, with the name built from the group
        /// number and the prefix: group Number 10 with prefix "A1" gives "Lớp 10A1". A class with
        /// the same name in the same year and group is refused.
        /// </summary>
        [Authorize]
        public ActionResult AddGrade(string prefix, int scholastic, int gradeGroup, string note)
        {
            try
            {
                // The group is read first because its Number is part of the name and is also
                // copied to the class's Number, which drives sorting in Index and promotion in
                // UpLevelGrade.
                GradeGroup gradeGroupData = _gradeGroupService.GetById(gradeGroup);
                if (gradeGroupData == null)
                {
                    return Json(new
                    {
                        code = -1,
                        mesasge = "Không tồn tại dữ liệu khối lớp"
                    }, JsonRequestBehavior.DenyGet);
                }

                string name = "Lớp " + gradeGroupData.Number + prefix;
                Grade gradeS = _gradeService.GetByNameAndScholasticGradeGroup(name, scholastic, gradeGroup);

                if (gradeS != null)
                {
                    return Json(new
                    {
                        code = -1,
                        mesasge = "Đã tồn tại tên lớp này"
                    }, JsonRequestBehavior.DenyGet);
                }

                Grade grade = new Grade()
                {
                    Name = name,
                    ScholasticId = scholastic,
                    GradeGroupId = gradeGroup,
                    Number = gradeGroupData.Number,
                    Prefix = prefix,
                    Description = note,
                    CreateBy = User.Identity.Name,
                    ActiveBy = User.Identity.Name
                };

                // Only the Status flag of the add is used; the service's Notication is replaced by
                // a fixed failure text.
                if (_gradeService.Add(grade).Status)
                {
                    return Json(new
                    {
                        code = 0,
                        mesasge = "Thao tác thành công"
                    }, JsonRequestBehavior.DenyGet);
                }

                return Json(new
                {
                    code = -1,
                    mesasge = "Tạo lớp không thành công"
                }, JsonRequestBehavior.DenyGet);
            }
            catch (Exception ex)
            {
                return Json(new
                {
                    code = -1,
                    mesasge = ex.Message
                }, JsonRequestBehavior.DenyGet);
            }
        }

        /// <summary>
        /// Rebuilds the class list for the import combobox with the same active filter and
        /// non-empty rule as Index.
        /// </summary>
        [Authorize]
        public ActionResult LoadGradeData()
        {
            try
            {
                List<Grade> grades = _gradeService.GetAllByActive(true).ToList();
                if (grades.Count() > 0)
                {
                    ViewBag.GradeImport = grades;
                }

                return PartialView("ComboboxGradeImportPartital");
            }
            catch (Exception)
            {
            }
            return PartialView("ComboboxGradeImportPartital");
        }

        /// <summary>
        /// Receives one Excel file plus the form field "grade", imports its rows into that class
        /// and reports how many succeeded. Only the first uploaded file is used. Because of
        /// JsonRequestBehavior.DenyGet, the JSON answers here and in the other JSON actions need a
        /// POST request.
        /// </summary>
        [Authorize]
        public async Task<ActionResult> UploadFiles()
        {
            try
            {
                string idGrade = Request.Form["grade"];
                HttpFileCollectionBase files = Request.Files;
                if (files.Count != 0)
                {
                    var file = files[0];

                    // ToLower makes the extension check case-insensitive, so "Data.XLSX" passes;
                    // only the name is checked here, not the content.
                    var fileExtension = Path.GetExtension(file.FileName).ToLower();
                    string[] fileTypes = { ".xlsx", ".xls" };
                    if (Array.IndexOf(fileTypes, fileExtension) == -1)
                    {
                        return Json(new
                        {
                            code = -1,
                            mesasge = "Tập tin không phải excel"
                        }, JsonRequestBehavior.DenyGet);
                    }
                    // The import folder is created on the first upload if it does not exist yet.
                    string path2 = Server.MapPath("~/Content/Upload/Import/Student/");
                    if (!Directory.Exists(path2))
                    {
                        Directory.CreateDirectory(path2);
                    }
                    string uploadFileName = Path.GetFileName(file.FileName);
                    var path = Path.Combine(Server.MapPath("~/Content/Upload/Import/Student/"), uploadFileName);
                    file.SaveAs(path);
                    int importedCount;
                    string errorStudentImportData;
                    try
                    {
                        // ReadStudentsFromExcel runs synchronously, and Task.FromResult only wraps
                        // its count. A non-numeric "grade" field makes int.Parse throw inside this
                        // try, so the finally still deletes the saved file and the outer catch
                        // returns the message.
                        importedCount = await Task.FromResult(ReadStudentsFromExcel(path, int.Parse(idGrade), out errorStudentImportData));
                    }
                    finally
                    {
                        // The upload is deleted whether the import succeeded or threw, so no copy
                        // stays in the folder.
                        System.IO.File.Delete(Server.MapPath("~/Content/Upload/Import/Student/" + uploadFileName));
                    }
                    // Zero imported rows counts as failure and returns only the collected errors.
                    // Otherwise the count is reported, with any row errors appended after a line
                    // break; for example, 8 imported with 2 bad rows gives the count message
                    // followed by two error lines.
                    if (importedCount == 0)
                    {
                        return Json(new
                        {
                            code = -1,
                            mesasge = errorStudentImportData
                        }, JsonRequestBehavior.DenyGet);
                    }
                    else
                    {
                        string message = $"Import {importedCount} học sinh thành công";
                        if (errorStudentImportData.Length > 0)
                        {
                            message = $"{message}. Xảy ra các lỗi sau:  <br>{errorStudentImportData}";
                        }
                        return Json(new
                        {
                            code = 0,
                            mesasge = message
                        }, JsonRequestBehavior.DenyGet);
                    }
                }
                return Json(new
                {
                    code = -1,
                    mesasge = "Vui lòng chọn tập tin cần tải lên"
                }, JsonRequestBehavior.DenyGet);

            }
            catch (Exception ex)
            {
                return Json(new
                {
                    code = -1,
                    mesasge = ex.Message
                }, JsonRequestBehavior.DenyGet);
            }
        }

        /// <summary>
        /// Reads the first worksheet and adds one student per data row, returning the number added
        /// and, through the out string, the row errors joined with &lt;br&gt;. A row is skipped at
        /// its first problem, so each skipped row yields one error line. Columns: 2 code, 3 full
        /// name, 4 gender, 5 birthday, 6 phone, 7 street, 8 ward, 9 district, 10 province; column 1
        /// is not read.
        /// </summary>
        [Authorize]
        private int ReadStudentsFromExcel(string fullPath, int grade, out string errorStudentImportData)
        {
            using (var excelPackage = new ExcelPackage(new FileInfo(fullPath)))
            {
                var worksheet = excelPackage.Workbook.Worksheets[0];
                string error = "";
                int countAdd = 0;
                // Data starts two rows below the first used row of the sheet, so with the used
                // range starting at row 1 the first data row is 3. Row numbers in the error
                // messages are these sheet rows.
                for (int i = worksheet.Dimension.Start.Row + 2; i <= worksheet.Dimension.End.Row; i++)
                {
                    // Hard stop: row 3000 and later are never read, so with data starting at row 3
                    // at most 2997 rows are processed.
                    if (i == 3000)
                    {
                        break;
                    }

                    // Required cells are checked in column order 2, 3, 4, 5, 7, 8, 9, 10, and only
                    // the first empty one is reported. The phone in column 6 may be blank. Each
                    // check uses the cell's displayed Text, trimmed.
                    if (worksheet.Cells[i, 2].Text.Trim().Length == 0)
                    {
                        error += $"Mã định danh Bộ TELRANOR&ĐT, dòng {i.ToString()}<br>";
                        continue;
                    }

                    if (worksheet.Cells[i, 3].Text.Trim().Length == 0)
                    {
                        error += $"Họ tên học sinh trống, dòng {i.ToString()}<br>";
                        continue;
                    }

                    if (worksheet.Cells[i, 4].Text.Trim().Length == 0)
                    {
                        error += $"Giới tính học sinh trống, dòng {i.ToString()}<br>";
                        continue;
                    }

                    if (worksheet.Cells[i, 5].Text.Trim().Length == 0)
                    {
                        error += $"Ngày sinh học sinh trống, dòng {i.ToString()}<br>";
                        continue;
                    }

                    if (worksheet.Cells[i, 7].Text.Trim().Length == 0)
                    {
                        error += $"Số nhà, đường của học sinh trống, dòng {i.ToString()}<br>";
                        continue;
                    }

                    if (worksheet.Cells[i, 8].Text.Trim().Length == 0)
                    {
                        error += $"Phường, xã học sinh trống, dòng {i.ToString()}<br>";
                        continue;
                    }

                    if (worksheet.Cells[i, 9].Text.Trim().Length == 0)
                    {
                        error += $"Quận, huyện học sinh trống, dòng {i.ToString()}<br>";
                        continue;
                    }

                    if (worksheet.Cells[i, 10].Text.Trim().Length == 0)
                    {
                        error += $"Tỉnh, thành của học sinh trống, dòng {i.ToString()}<br>";
                        continue;
                    }

                    // Code uniqueness is checked against the stored students on each row, so a
                    // code added earlier in the same file is caught as a duplicate on a later row.
                    Student studentCheck = _studentService.GetByCode(worksheet.Cells[i, 2].Text.Trim());
                    if (studentCheck != null)
                    {
                        error += $"Đã tồn tại mã định danh Bộ TELRANOR&ĐT: {studentCheck.Code}, dòng {i.ToString()}<br>";
                        continue;
                    }

                    // Gender must read "nam" or "nữ" in any letter case; "nam" later maps to Male
                    // true and "nữ" to false.
                    if (worksheet.Cells[i, 4].Text.Trim().ToLower() != "nam" 
                        && worksheet.Cells[i, 4].Text.Trim().ToLower() != "nữ")
                    {
                        error += $"Giới tính chỉ nhập nam hoặc nữ, dòng {i.ToString()}<br>";
                        continue;
                    }

                    DateTime d;
                    try
                    {
                       // The displayed text of the birthday cell must match dd/MM/yyyy exactly, so
                       // a cell shown in another date style fails here even when it holds a valid
                       // date.
                       d = DateTime.ParseExact(worksheet.Cells[i, 5].Text.Trim()
                                    , "dd/MM/yyyy", CultureInfo.InvariantCulture); 
                    }
                    catch (Exception)
                    {
                        error += $"Ngày sinh học sinh định dạng không đúng, dòng {i.ToString()}<br>";
                        continue;
                    }
                   
                    // Address names are matched by containment in steps: the province first, then
                    // the district within that province's ID, then the ward within that district's
                    // ID. A ward name shared by two districts therefore resolves within the
                    // district found on that row.
                    Province province = _provinceService.GetByContainName(worksheet.Cells[i, 10].Text.Trim());
                    if(province == null)
                    {
                        error += $"Chưa tồn tại tỉnh, thành phố: {worksheet.Cells[i, 10].Text.Trim()}, dòng {i.ToString()}<br>";
                        continue;
                    }

                    District district = _districtService.GetByContainName(worksheet.Cells[i, 9].Text.Trim(), province.ID);
                    if (district == null)
                    {
                        error += $"Chưa tồn tại quận, huyện: {worksheet.Cells[i, 9].Text.Trim()}, dòng {i.ToString()}<br>";
                        continue;
                    }

                    Ward ward = _wardService.GetByContainName(worksheet.Cells[i, 8].Text.Trim(), district.ID);
                    if (ward == null)
                    {
                        error += $"Chưa tồn tại phường, xã: {worksheet.Cells[i, 8].Text.Trim()}, dòng {i.ToString()}<br>";
                        continue;
                    }

                    // Same name-and-birthday duplicate rule as AddData; the error names the
                    // existing student's code and name.
                    Student student = _studentService.GetByFullNameAndBirthday(worksheet.Cells[i, 3].Text.Trim(),
                        d);

                    if (student != null)
                    {
                        error += $"Thông tin học sinh đã tồn tại: {student.Code} - {student.FullName}, dòng {i.ToString()}<br>";
                        continue;
                    }

                    //add 
                    Student newStudent = new Student
                    {
                        Code = worksheet.Cells[i, 2].Text.Trim(),
                        FullName = worksheet.Cells[i, 3].Text.Trim().ToUpper(),
                        Male = worksheet.Cells[i, 4].Text.Trim().ToLower() == "nam" ? true : false,
                        BirthDay = d,
                        PhoneNumber = worksheet.Cells[i, 6].Text.Trim(),
                        ProvinceId = province.ID,
                        DistrictId = district.ID,
                        WardId = ward.ID,
                        Street = worksheet.Cells[i, 7].Text.Trim(),
                        CreateBy = User.Identity.Name,
                        ActiveBy = User.Identity.Name
                    };
                    // The student is stored with the name upper-cased and Male taken from the
                    // gender text; ActiveBy is also set here, which AddData does not do.
                    Result result = _studentService.Add(newStudent);

                    if (result.Status)
                    {
                        // The class is looked up again for every added row. If it does not exist,
                        // the student is kept without a class link and still counted.
                        Grade gradeS = _gradeService.GetById(grade);

                        if (gradeS != null)
                        {
                            StudentGrade studentGrade = new StudentGrade()
                            {
                                GradeId = gradeS.ID,
                                StudentId = result.ID,
                                CreateBy = User.Identity.Name,
                                ActiveBy = User.Identity.Name
                            };

                            // A failed link adds an error line but keeps the student and still
                            // counts it in countAdd.
                            if (!_studentGradeService.Add(studentGrade).Status)
                            {
                                error += $"Thêm học sinh: {newStudent.FullName} không thành công, dòng {i.ToString()}<br>";
                            }
                        }

                        countAdd++;
                    }
                    else
                    {
                        error += $"Thêm học sinh không thành công: {newStudent.Code} - {newStudent.FullName}, dòng {i.ToString()}<br>";
                        continue;
                    }

                }
                // The out value is assigned only here; if an exception leaves the loop, the method
                // exits without it and the catch in UploadFiles reports the error.
                errorStudentImportData = error;
                return countAdd;
            }
        }

        /// <summary>
        /// Returns true when a read stream to a fixed external web address opens, and false on any
        /// exception; the stream is closed at once without being read.
        /// DownloadTemplateStudentImport uses it to choose how to deliver the template.
        /// </summary>
        public bool CheckInternetConnection()
        {
            try
            {
                using (WebClient client = new WebClient())
                using (var stream = client.OpenRead("http://www.google.com"))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// idclass is passed to GetAllByScholastic, so it holds a school-year ID; the classes of
        /// that year go to DataGrade for the class panel.
        /// </summary>
        [Authorize]
        public ActionResult LoadClassData(int idclass)
        {
            try
            {
                IEnumerable<Grade> grades = _gradeService.GetAllByScholastic(idclass);
                if (grades != null)
                {
                    ViewBag.DataGrade = grades.ToList();
                }
                return PartialView("ContentClassPartial");
            }
            catch (Exception)
            {
            }
            return PartialView("ContentClassPartial");
        }

        /// <summary>
        /// Full page for one class: an unknown ID gives 404, otherwise the view gets the class name
        /// and every class of the same school year.
        /// </summary>
        [Authorize]
        public ActionResult GridStudent(int id)
        {
            Grade gradeData = _gradeService.GetById(id);
            if (gradeData == null) return HttpNotFound();
            ViewBag.NameGrade = gradeData.Name;
            ViewBag.DataGrade = _gradeService.GetAllByScholastic(gradeData.ScholasticId).ToList();
            return View();
        }

        /// <summary>
        /// Moves a student by rewriting GradeId on the existing link from gradeIdCurrent to
        /// gradeId, so the link keeps its ID and no second row is created. A missing link gives the
        /// same failure message as a failed update.
        /// </summary>
        [Authorize]
        public ActionResult SwitchData(int studentId, int gradeIdCurrent, int gradeId)
        {
            try
            {
                StudentGrade studentGrade = _studentGradeService.GetByStudentAndGrade(studentId, gradeIdCurrent);
                if (studentGrade != null)
                {

                    studentGrade.GradeId = gradeId;
                    studentGrade.UpdateDate = DateTime.Now;
                    studentGrade.UpdateBy = User.Identity.Name;

                    Result result = _studentGradeService.Update(studentGrade);

                    if (result.Status)
                    {
                        return Json(new
                        {
                            code = 0,
                            mesasge = "Chuyển lớp thành công"
                        }, JsonRequestBehavior.DenyGet);
                    }

                    return Json(new
                    {
                        code = -1,
                        mesasge = "Chuyển lớp không thành công"
                    }, JsonRequestBehavior.DenyGet);
                }
                else
                {
                    return Json(new
                    {
                        code = -1,
                        mesasge = "Chuyển lớp không thành công"
                    }, JsonRequestBehavior.DenyGet);
                }
            }
            catch (Exception ex)
            {

                // Unlike the other actions, this one returns the full ex.ToString(), including the
                // stack trace, instead of ex.Message.
                return Json(new
                {
                    code = -1,
                    mesasge = ex.ToString()
                }, JsonRequestBehavior.DenyGet);
            }
        }

        /// <summary>
        /// Promotes a class to the next number in the following school year, for example 10A1 to
        /// 11A1. It finds or creates that year, then the next grade group of the same school, then
        /// the next class with the same prefix. Students returned by GetStudentByGrade(grade, true)
        /// are copied only when the class had to be created.
        /// </summary>
        [Authorize]
        public ActionResult UpLevelGrade(int grade)
        {
            try
            {
                Grade gradeData = _gradeService.GetById(grade);

                if (gradeData != null)
                {
                    Scholastic scholastic = _scholasticService.GetById(gradeData.ScholasticId);

                    if (scholastic == null)
                    {
                        return Json(new
                        {
                            code = -1,
                            mesasge = "Năm học không tồn tại"
                        }, JsonRequestBehavior.DenyGet);
                    }

                    // Class numbers above 12 are refused: Number 11 becomes 12 and proceeds, while
                    // Number 12 would become 13 and returns the limit message.
                    int numberGradeUp = gradeData.Number + 1;

                    if (numberGradeUp < 13)
                    {
                        // The next year starts one year after the current FromTime and ends one
                        // year after that, keeping month and day, so a year starting in Y gives
                        // Y+1 to Y+2. A leap-day FromTime makes the DateTime constructor throw,
                        // and the catch returns the message.
                        DateTime fromDate = new DateTime(scholastic.FromTime.Year + 1, scholastic.FromTime.Month, scholastic.FromTime.Day);
                        DateTime toDate = new DateTime(scholastic.FromTime.Year + 2, scholastic.FromTime.Month, scholastic.FromTime.Day);
                        int scholasticID = 0;
                        //get data and add master

                        Scholastic scholasticByDate = _scholasticService.GetByTime(fromDate, toDate);
                        // An existing year with exactly this span is reused. Otherwise one is
                        // created with a name built from both years, and a failed add stops before
                        // anything else is written.
                        if (scholasticByDate != null)
                        {
                            scholasticID = scholasticByDate.ID;
                        }
                        else
                        {
                            Scholastic scholasticAdd = new Scholastic()
                            {
                                Name = $"Năm học {fromDate.Year.ToString()} - {toDate.Year.ToString()}",
                                FromTime = fromDate,
                                ToTime = toDate,
                                CreateBy = User.Identity.Name,
                                ActiveBy = User.Identity.Name
                            };
                            //add
                            Result result = _scholasticService.Add(scholasticAdd);
                            if (result.Status)
                            {
                                scholasticID = result.ID;
                            }
                            else
                            {
                                return Json(new
                                {
                                    code = -1,
                                    mesasge = "Tạo năm học mới không thành công"
                                }, JsonRequestBehavior.DenyGet);
                            }
                        }
                        int gradeGroupID = 0;
                        // The next group is sought by group Number + 1 within the same school, so
                        // gradeData.GradeGroup must come loaded with the class. A missing group is
                        // created, for example group 10 leads to "Khối lớp 11".
                        GradeGroup gradeGroup = _gradeGroupService.GetByNumberAndSchool(gradeData.GradeGroup.Number + 1, gradeData.GradeGroup.SchoolId);
                        if (gradeGroup != null)
                        {
                            gradeGroupID = gradeGroup.ID;
                        }
                        else
                        {
                            GradeGroup gradeGroupAdd = new GradeGroup()
                            {
                                Name = $"Khối lớp {(gradeData.GradeGroup.Number + 1).ToString()}",
                                Number = gradeData.GradeGroup.Number + 1,
                                SchoolId = gradeData.GradeGroup.SchoolId,
                                CreateBy = User.Identity.Name,
                                ActiveBy = User.Identity.Name
                            };

                            //add
                            Result result = _gradeGroupService.Add(gradeGroupAdd);
                            if (result.Status)
                            {
                                gradeGroupID = result.ID;
                            }
                            else
                            {
                                return Json(new
                                {
                                    code = -1,
                                    mesasge = "Tạo khối lớp mới không thành công"
                                }, JsonRequestBehavior.DenyGet);
                            }
                        }
                        int gradeID = 0;
                        // Looks for a class with Number + 1 and the same prefix in the target year
                        // and group. Only a newly created class receives students; an existing one
                        // is left as it is.
                        Grade nextGrade = _gradeService.GetByScholasticAndGradeGroupNumber(scholasticID, gradeGroupID, gradeData.Number + 1, gradeData.Prefix);
                        if (nextGrade != null)
                        {
                            gradeID = nextGrade.ID;
                        }
                        if (nextGrade == null)
                        {
                            // The name follows the AddGrade pattern, so Number 11 with prefix A1
                            // gives "Lớp 11A1".
                            Grade gradeAdd = new Grade()
                            {
                                Name = $"Lớp {numberGradeUp.ToString()}{gradeData.Prefix}",
                                Prefix = gradeData.Prefix,
                                Number = numberGradeUp,
                                ScholasticId = scholasticID,
                                GradeGroupId = gradeGroupID,
                                CreateBy = User.Identity.Name,
                                ActiveBy = User.Identity.Name
                            };
                            //add
                            Result result = _gradeService.Add(gradeAdd);
                            if (result.Status)
                            {
                                gradeID = result.ID;

                                //import student
                                //get by id grade
                                List<Student> studentS = _studentGradeService.GetStudentByGrade(grade, true).ToList();
                                if (studentS.Count() > 0)
                                {
                                    // ids collects the link IDs added so far, so a failure partway
                                    // through can remove them with DeleteList. The year, group and
                                    // class created above stay in place in that case.
                                    List<int> ids = new List<int>();
                                    foreach (var studen in studentS)
                                    {
                                        //add
                                        StudentGrade studentGrade = new StudentGrade()
                                        {
                                            GradeId = gradeID,
                                            StudentId = studen.ID,
                                            CreateBy = User.Identity.Name,
                                            ActiveBy = User.Identity.Name
                                        };

                                        Result resultS = _studentGradeService.Add(studentGrade);
                                        if (resultS.Status)
                                        {
                                            ids.Add(resultS.ID);
                                            continue;
                                        }
                                        else
                                        {
                                            // If that cleanup itself fails, a separate message
                                            // says so; either way the response is code -1.
                                            if (!_studentGradeService.DeleteList(ids).Status)
                                            {
                                                return Json(new
                                                {
                                                    code = -1,
                                                    mesasge = "Xóa dữ liệu vừa mới thêm không thành công"
                                                }, JsonRequestBehavior.DenyGet);
                                            }
                                            return Json(new
                                            {
                                                code = -1,
                                                mesasge = "Chia lớp không thành công"
                                            }, JsonRequestBehavior.DenyGet);
                                        }
                                    }
                                    //import success
                                }

                                // An empty source class still counts as success, leaving the new
                                // class with no students.
                                return Json(new
                                {
                                    code = 0,
                                    mesasge = "Thao tác thành công"
                                }, JsonRequestBehavior.DenyGet);
                            }
                            else
                            {
                                return Json(new
                                {
                                    code = -1,
                                    mesasge = "Tạo lớp mới không thành công"
                                }, JsonRequestBehavior.DenyGet);
                            }
                        }
                        else
                        {
                            // An existing next class is reported as already present, with the
                            // first letter of its name and of the year's name lower-cased to fit
                            // inside the sentence. When either ID is zero, code 0 is returned
                            // instead.
                            if (gradeID != 0 && scholasticID != 0)
                            {
                                return Json(new
                                {
                                    code = -1,
                                    mesasge = "Đã tồn tại " + nextGrade.Name[0].ToString().ToLower() 
                                    + nextGrade.Name.Substring(1) + " của " + scholasticByDate.Name[0].ToString().ToLower() 
                                    + scholasticByDate.Name.Substring(1) + " này rồi!"
                                }, JsonRequestBehavior.DenyGet);
                            }
                            return Json(new
                            {
                                code = 0,
                                mesasge = "Thao tác thành công"
                            }, JsonRequestBehavior.DenyGet);
                        }
                    }
                    else
                    {
                        return Json(new
                        {
                            code = -1,
                            mesasge = "Lớp 12 là tối đa trong chương trình giáo dục phổ thông"
                        }, JsonRequestBehavior.DenyGet);
                    }

                }
                else
                {
                    // Reached when no class has the given ID.
                    return Json(new
                    {
                        code = -1,
                        mesasge = "Chưa tồn tại dữ liệu về lớp học"
                    }, JsonRequestBehavior.DenyGet);
                }
            }
            catch (Exception ex)
            {
                return Json(new
                {
                    code = -1,
                    mesasge = ex.Message
                }, JsonRequestBehavior.DenyGet);
            }
        }
    }
}
