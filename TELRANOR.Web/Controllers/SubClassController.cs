/*
 * Manages how students are assigned to classes within a school year, for an MVC web UI. Actions
 * either return partial views that refill filter comboboxes and the class grid, or return JSON
 * objects with Status 0 on success or -1 on failure plus a Notication message. A class is a Grade
 * record tied to a scholastic year and a grade group, and each student-to-class link is a
 * StudentGrade record. Students reach a class by manual selection, by an EPPlus Excel import, or
 * by promotion, which finds or creates next year's scholastic, grade group and class before
 * copying the roster. Every action except Index catches all exceptions and reports the message
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using AutoMapper;
using TELRANOR.Model.Models;
using TELRANOR.Service;
using TELRANOR.Web.Models;
using OfficeOpenXml;

namespace TELRANOR.Web.Controllers
{
    public class SubClassController : Controller
    {
        /// <summary>
        /// Service dependencies are set once in the constructor and only read afterwards; each
        /// lookup, insert and delete below goes through them.
        /// </summary>
        private IScholasticService _scholasticService;
        private IGradeService _gradeService;
        private IStudentGradeService _studentGradeService;
        private IGradeGroupService _gradeGroupService;
        private IStudentService _studentService;
        private IScoreService _scoreService;
        /// <summary>
        /// Used only to turn StudentGrade entities into StudentGradeViewModel rows for the grid
        /// partial.
        /// </summary>
        private readonly IMapper _mapper;


        /// <summary>
        /// All dependencies arrive through constructor injection, so the dependency resolver must
        /// supply every one of these services plus an IMapper.
        /// </summary>
        public SubClassController(IGradeService gradeService,
            IStudentGradeService studentGradeService, IScoreService scoreService, IGradeGroupService gradeGroupService, IScholasticService scholasticService, IStudentService studentService, IMapper mapper)
        {
            this._gradeService = gradeService;
            this._scholasticService = scholasticService;
            this._studentGradeService = studentGradeService;
            this._gradeGroupService = gradeGroupService;
            this._studentService = studentService;
            this._scoreService = scoreService;
            this._mapper = mapper;
        }

        [Session]
        [Authorize]
        public ActionResult Index()
        {
            // Tells the shared layout which menu entry to mark as current.
            ViewBag.Menu = "SubClass";
            // The first active scholastic returned becomes the default filter, so the order the
            // service returns decides which year the page opens on.
            var scholasticDatas = _scholasticService.GetAllByActive(true);
            ViewBag.ScholasticFilterData = scholasticDatas.ToList();
            // With no active scholastic, neither the selected ID nor the class list is put in
            // ViewBag, and the view has to cope with both being absent.
            if (scholasticDatas.Count() > 0)
            {
                ViewBag.ScholasticFilterDataID = scholasticDatas.FirstOrDefault().ID;
                var gradeDatas = _gradeService.GetAllByScholastic(scholasticDatas.FirstOrDefault().ID);
                // Classes are sorted by their numeric level, so a level-10 class lists before a
                // level-11 class whatever order the service returned.
                ViewBag.SubClassFilterData = gradeDatas.OrderBy(x => x.Number).ToList();
            }

            // Grade groups are loaded regardless of the scholastic filter because the add-class
            // form offers all active groups.
            var gradeGroupDatas = _gradeGroupService.GetAllByActive(true);
            ViewBag.GradeGroupData = gradeGroupDatas.ToList();
            return View();
        }


        [Authorize]
        public ActionResult LoadGradeDataFilter(int id)
        {
            try
            {
                // Refills the class combobox after the user picks another scholastic; the ordering
                // matches Index so both lists look the same.
                var gradeDatas = _gradeService.GetAllByScholastic(id);
                ViewBag.SubClassFilterData = gradeDatas.OrderBy(x => x.Number).ToList();
                return PartialView("ComboboxSubClassPartital");
            }
            catch (Exception e)
            {
                // Any failure renders the same combobox partial without ViewBag data, giving an
                // empty list rather than an error page.
                return PartialView("ComboboxSubClassPartital");
            }
        }


        [Authorize]
        public ActionResult GridSubClassPartial(bool active, int grade, int scholastic)
        {
            try
            {
                // A grade of 0 means no class is selected, so the grid renders with no model.
                if (grade != 0)
                {
                    // The student list for the grid's editors always uses active = true, while the
                    // grid rows below follow the caller's active flag.
                    var studentDatas = _studentGradeService.GetStudentByGrade(grade, true);
                    ViewBag.StudentData = studentDatas.ToList();
                    var studentGradeDatas = _studentGradeService.GetByGrade(grade, active);
                    var studentGrades =
                        _mapper.Map<IEnumerable<StudentGrade>,
                            IEnumerable<StudentGradeViewModel>>(studentGradeDatas);
                    return PartialView("GridSubClassPartial", studentGrades);
                }

                return PartialView("GridSubClassPartial");
            }
            catch (Exception e)
            {
                // EditError in ViewData is how the grid partial shows a failure message;
                // EditModesDeletePartial relies on this by calling back into this action.
                ViewData["EditError"] = e.Message;
                return PartialView("GridSubClassPartial");
            }
        }


        [Authorize]
        public ActionResult AddGrade(string prefix, int scholastic, int gradeGroup, string note)
        {
            try
            {
                // The grade group supplies the numeric level that goes into the class name and
                // Number, so a missing group aborts before anything is built.
                var gradeGroupData = _gradeGroupService.GetById(gradeGroup);
                if (gradeGroupData == null)
                {
                    return Json(new {Status = -1, Notication = "Không tồn tại dữ liệu khối lớp"},
                        JsonRequestBehavior.AllowGet);
                }

                // Builds the display name from the group level and the prefix; for example, level
                // 10 with prefix "A1" gives "Lớp 10A1".
                var nameGrade = "Lớp " + gradeGroupData.Number + prefix;
                // Duplicates are judged by the full name within the same scholastic and grade
                // group, so the same prefix may repeat in another year.
                var gradeData = _gradeService.GetByNameAndScholasticGradeGroup(nameGrade, scholastic, gradeGroup);
                if (gradeData != null)
                {
                    return Json(new {Status = -1, Notication = "Đã tồn tại tên lớp này"}, JsonRequestBehavior.AllowGet);
                }

                var entity = new Grade
                {
                    Name = nameGrade,
                    ScholasticId = scholastic,
                    GradeGroupId = gradeGroup,
                    Number = gradeGroupData.Number,
                    Prefix = prefix,
                    Description = note
                };

                // The signed-in user's name is stored as both creator and activator; the same
                // pattern appears before every insert in this controller.
                entity.CreateBy = User.Identity.Name;
                entity.ActiveBy = User.Identity.Name;
                // Only the Status flag of the add result is read here; its ID is not needed
                // because the client just reloads lists.
                if (_gradeService.Add(entity).Status)
                {
                    return Json(new {Status = 0, Notication = "Thao tác thành công"},
                        JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new {Status = -1, Notication = "Tạo lớp không thành công"},
                        JsonRequestBehavior.AllowGet);
                }
            }
            catch (System.Exception e)
            {
                return Json(new {Status = -1, Notication = e.Message}, JsonRequestBehavior.AllowGet);
            }
        }


        [Authorize]
        public ActionResult LoadGradeAddSubClass(int id)
        {
            try
            {
                // Fills the class combobox of the add-students dialog, sorted by level like the
                // filter combobox.
                var gradeDatas = _gradeService.GetAllByScholastic(id);
                ViewBag.GradeAddSubClassData = gradeDatas.OrderBy(x => x.Number).ToList();
                return PartialView("ComboboxGradeAddSubClassPartital");
            }
            catch (Exception e)
            {
                return PartialView("ComboboxGradeAddSubClassPartital");
            }
        }


        [Authorize]
        public ActionResult LoadStudentOtherGrade(int scholastic, int grade)
        {
            try
            {
                // Lists students offered for assignment, asking the service with both the
                // scholastic and the target class; any failure falls back to an empty list box.
                var studentDatas = _studentService.GetByOtherGrade(scholastic, grade);
                ViewBag.StudentData = studentDatas.ToList();
                return PartialView("ListBoxStudentAddSubClassPartital");
            }
            catch (Exception e)
            {
                return PartialView("ListBoxStudentAddSubClassPartital");
            }
        }


        [Authorize]
        public ActionResult AddSudentSubClass(int scholastic, int grade, List<int> students)
        {
            try
            {
                // Checks the whole selection before inserting anything: if any selected student
                // already has a class in this scholastic, nothing is added.
                var assignedStudents = _studentGradeService.GetAllByListStudentAndScholastic(students, scholastic);
                if (assignedStudents.Count() > 0)
                {
                    // The rejection message joins the full names of every conflicting student with
                    // commas so the user sees all of them at once.
                    var studentSubClass = assignedStudents.Select(x => x.FullName).ToList();
                    return Json(
                        new
                        {
                            Status = -1,
                            Notication = "Đã tồn tại chia lớp trong năm học: " + string.Join(",", studentSubClass.ToArray())
                        },
                        JsonRequestBehavior.AllowGet);
                }
                else
                {
                    // Keeps the IDs of rows inserted in this request so they can be removed if a
                    // later insert fails.
                    var studentAdds = new List<int>();
                    foreach (var student in students)
                    {
                        StudentGrade entity = new StudentGrade()
                        {
                            GradeId = grade,
                            StudentId = student,
                        };
                        entity.CreateBy = User.Identity.Name;
                        entity.ActiveBy = User.Identity.Name;

                        // Students are inserted one by one; for example, with three students where
                        // the third insert fails, the first two IDs are passed to DeleteList.
                        var add = _studentGradeService.Add(entity);
                        if (add.Status)
                        {
                            studentAdds.Add(add.ID);
                        }
                        else
                        {
                            // If the cleanup itself fails, a distinct message is returned so the
                            // user knows partial assignments may remain.
                            if (!_studentGradeService.DeleteList(studentAdds).Status)
                            {
                                return Json(
                                    new {Status = -1, Notication = "Xóa dữ liệu vừa mới thêm không thành công"},
                                    JsonRequestBehavior.AllowGet);
                            }

                            return Json(new {Status = -1, Notication = "Chia lớp không thành công"},
                                JsonRequestBehavior.AllowGet);
                        }
                    }

                    // Reached only when every insert in the loop succeeded, including the case of
                    // an empty selection.
                    return Json(new {Status = 0, Notication = "Thao tác thành công"}, JsonRequestBehavior.AllowGet);
                }
            }
            catch (System.Exception e)
            {
                return Json(new {Status = -1, Notication = e.Message}, JsonRequestBehavior.AllowGet);
            }
        }

        // Modesdelete
        [Authorize]
        public ActionResult EditModesDeletePartial(StudentGradeViewModel studentGradeViewModel, bool active,
            int grade, int scholastic)
        {
            try
            {
                // The record is read before deleting because its StudentId is needed afterwards to
                // remove that student's scores, and it cannot be read once deleted.
                var studentGradeData = _studentGradeService.GetById(studentGradeViewModel.ID);
                if (studentGradeData != null)
                {
                    // Deleting by the view model ID assumes the grid row's ID is the StudentGrade
                    // key.
                    var result = _studentGradeService.Delete(studentGradeViewModel.ID);
                    if (result.Status)
                    {
                        // Xóa điểm của học sinh theo năm học đã đăng kí
                        if (_scoreService.DeleteAllByScholasticAndGradeStudent(scholastic, grade,
                            studentGradeData.StudentId))
                        {
                            // Every branch ends by re-rendering the grid through
                            // GridSubClassPartial, so the grid callback always gets fresh rows
                            // along with any EditError set here.
                            return GridSubClassPartial(active, grade, scholastic);
                        }
                        else
                        {
                            ViewData["EditError"] = "Xóa điểm học sinh không thành công";
                            return GridSubClassPartial(active, grade, scholastic);
                        }

                    }
                    else
                    {
                        ViewData["EditError"] = result.Notication;
                        return GridSubClassPartial(active, grade, scholastic);
                    }
                }
                else
                {
                    // A record that no longer exists is treated as already deleted: the grid is
                    // refreshed without an error.
                    return GridSubClassPartial(active, grade, scholastic);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridSubClassPartial(active, grade, scholastic);
            }
        }

        // PromotedSubClass
        [Authorize]
        public ActionResult UpLevelGrade(int scholastic, int grade)
        {
            try
            {
                // Promotion starts from an existing class; without it there is no level, prefix or
                // grade group to derive the next class from.
                var gradeCheck = _gradeService.GetById(grade);
                if (gradeCheck != null)
                {
                    var scholasticCheck = _scholasticService.GetById(scholastic);
                    if (scholasticCheck == null)
                    {
                        return Json(
                            new
                            {
                                Status = -1,
                                Notication = "Năm học không tồn tại"
                            },
                            JsonRequestBehavior.AllowGet);
                    }

                    // The target level is one above the current class; for example, level 11
                    // becomes 12 and is allowed, while level 12 would become 13 and is refused by
                    // the check below.
                    var gradeNumber = gradeCheck.Number + 1;
                    if (gradeNumber < 13)
                    {
                        // The next year is derived from the current start date only: a start in
                        // year Y, month M, day D gives a window from (Y+1, M, D) to (Y+2, M, D),
                        // and ToTime is not used. A 29 February start throws
                        // ArgumentOutOfRangeException for a non-leap target year, which the outer
                        // catch returns as the message.
                        var dateFrom = new DateTime(scholasticCheck.FromTime.Year + 1,
                            scholasticCheck.FromTime.Month,
                            scholasticCheck.FromTime.Day);
                        var dateTo = new DateTime(scholasticCheck.FromTime.Year + 2,
                            scholasticCheck.FromTime.Month,
                            scholasticCheck.FromTime.Day);
                        var scholasticId = 0;
                        //Tạo năm học mới
                        var scholasticData = _scholasticService.GetByTime(dateFrom, dateTo);
                        if (scholasticData != null)
                        {
                            scholasticId = scholasticData.ID;
                        }
                        else
                        {
                            // A new scholastic is named from the two computed years, so a window
                            // from Y+1 to Y+2 is labelled with those two years.
                            var entity = new Scholastic
                            {
                                Name = "Năm học " + dateFrom.Year + " - " + dateTo.Year,
                                FromTime = dateFrom,
                                ToTime = dateTo
                            };

                            entity.CreateBy = User.Identity.Name;
                            entity.ActiveBy = User.Identity.Name;
                            var add = _scholasticService.Add(entity);
                            if (add.Status)
                            {
                                scholasticId = add.ID;
                            }
                            else
                            {
                                return Json(
                                    new
                                    {
                                        Status = -1,
                                        Notication = "Tạo năm học mới không thành công"
                                    },
                                    JsonRequestBehavior.AllowGet);
                            }
                        }

                        // check khối lớp mới tồn tại
                        var gradeGroupID = 0;
                        // The next grade group is looked up by level plus one within the same
                        // school; this reads the GradeGroup navigation property, and if it is null
                        // the resulting exception is returned by the outer catch.
                        var gradeGroup = _gradeGroupService.GetByNumberAndSchool(gradeCheck.GradeGroup.Number + 1,
                            gradeCheck.GradeGroup.SchoolId);
                        if (gradeGroup != null)
                        {
                            gradeGroupID = gradeGroup.ID;
                        }
                        else
                        {
                            // A missing grade group is created with the next level number in the
                            // same school, so later promotions from sibling classes find it
                            // instead of creating another.
                            var gradeGroupEntity = new GradeGroup
                            {
                                Name = "Khối lớp " + (gradeCheck.GradeGroup.Number + 1),
                                Number = gradeCheck.GradeGroup.Number + 1,
                                SchoolId = gradeCheck.GradeGroup.SchoolId
                            };
                            gradeGroupEntity.CreateBy = User.Identity.Name;
                            gradeGroupEntity.ActiveBy = User.Identity.Name;
                            var gradeGroupAdd = _gradeGroupService.Add(gradeGroupEntity);
                            if (gradeGroupAdd.Status)
                            {
                                gradeGroupID = gradeGroupAdd.ID;
                            }
                            else
                            {
                                return Json(
                                    new
                                    {
                                        Status = -1,
                                        Notication = "Tạo khối lớp mới không thành công"
                                    },
                                    JsonRequestBehavior.AllowGet);
                            }
                        }

                        // check lớp mới tồn tại
                        var gradeID = 0;
                        // The target class is matched on new scholastic, new grade group, next
                        // level and the same prefix, so a level-10 class with prefix "A1" promotes
                        // into the level-11 "A1" class of the next year.
                        var gradeData = _gradeService.GetByScholasticAndGradeGroupNumber(scholasticId, gradeGroupID,
                            gradeCheck.Number + 1,
                            gradeCheck.Prefix);
                        if (gradeData != null)
                        {
                            gradeID = gradeData.ID;
                        }
                        else
                        {
                            // The new class name follows the same pattern as AddGrade, built from
                            // the incremented level and the unchanged prefix.
                            var gradeEntity = new Grade()
                            {
                                Name = "Lớp " + gradeNumber + gradeCheck.Prefix,
                                Prefix = gradeCheck.Prefix,
                                Number = gradeNumber,
                                ScholasticId = scholasticId,
                                GradeGroupId = gradeGroupID
                            };
                            gradeEntity.CreateBy = User.Identity.Name;
                            gradeEntity.ActiveBy = User.Identity.Name;
                            var addGrade = _gradeService.Add(gradeEntity);
                            if (addGrade.Status)
                            {
                                gradeID = addGrade.ID;
                            }
                            else
                            {
                                return Json(
                                    new
                                    {
                                        Status = -1,
                                        Notication = "Tạo lớp mới không thành công"
                                    },
                                    JsonRequestBehavior.AllowGet);
                            }
                        }

                        // Both IDs are set by every path that reaches here without returning, so
                        // this check guards only against a service returning an ID of 0.
                        if (gradeID != 0 && scholasticId != 0)
                        {
                            // Lấy danh sách khối lớp hiện tại
                            var studentGradeOld = _studentGradeService.GetStudentByGrade(grade, true).ToList();
                            // Lấy danh sách khối lớp mới
                            var studentGradeNew = _studentGradeService.GetStudentByGrade(gradeID, true)
                                .Select(x => x.ID).ToList();

                            // Lọc danh sách học sinh chưa có trong khối đã tạo
                            var studentGradeAdd = studentGradeOld.Where(x => !studentGradeNew.Contains(x.ID)).ToList();
                            // When nobody is left to copy, the action still reports success,
                            // because the class and year already exist.
                            if (studentGradeAdd.Count() > 0)
                            {
                                var studentAdds = new List<int>();
                                foreach (var student in studentGradeAdd)
                                {
                                    StudentGrade entity = new StudentGrade()
                                    {
                                        GradeId = gradeID,
                                        StudentId = student.ID,
                                    };
                                    entity.CreateBy = User.Identity.Name;
                                    entity.ActiveBy = User.Identity.Name;

                                    // Uses the same insert-then-roll-back pattern as
                                    // AddSudentSubClass; rows created before the failure are
                                    // deleted, but a scholastic, grade group or class created
                                    // earlier in this call is kept.
                                    var add = _studentGradeService.Add(entity);
                                    if (add.Status)
                                    {
                                        studentAdds.Add(add.ID);
                                    }
                                    else
                                    {
                                        if (!_studentGradeService.DeleteList(studentAdds).Status)
                                        {
                                            return Json(
                                                new {Status = -1, Notication = "Xóa dữ liệu vừa mới thêm không thành công"},
                                                JsonRequestBehavior.AllowGet);
                                        }

                                        return Json(new {Status = -1, Notication = "Chia lớp không thành công"},
                                            JsonRequestBehavior.AllowGet);
                                    }
                                }
                            }

                            return Json(
                                new
                                {
                                    Status = 0,
                                    Notication = "Thao tác thành công"
                                },
                                JsonRequestBehavior.AllowGet);
                        }

                        return Json(
                            new
                            {
                                Status = -1,
                                Notication = "Không tồn tại dữ liệu lớp và năm học mới"
                            },
                            JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        return Json(
                            new
                            {
                                Status = -1,
                                Notication = "Lớp 12 là tối đa trong chương trình giáo dục phổ thông"
                            },
                            JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    return Json(
                        new
                        {
                            Status = -1,
                            Notication = "Chưa tồn tại dữ liệu về lớp học"
                        },
                        JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception e)
            {
                return Json(new {Status = -1, Notication = e.Message}, JsonRequestBehavior.AllowGet);
            }
        }


        [Authorize]
        public async Task<ActionResult> DownloadTemplateSubClassImport()
        {
            try
            {
                // The template file name is fixed; fname is its base name, and a GUID is added
                // below so each copy gets a unique name.
                string sname = "TemplateSubClass.xlsx";
                string fname = "TemplateSubClass";
                var templatePath = Path.Combine(Server.MapPath("~/Content/Template/"), sname);
                // A missing template on the server is reported with a failure status instead of an
                // exception.
                if (System.IO.File.Exists(templatePath))
                {
                    // When CheckInternetConnection returns false, the client gets the template's
                    // site-relative URL to download directly, and no copy is made.
                    if (!CheckInternetConnection())
                    {
                        return Json(new {Status = 0, Notication = "Thao tác thành công", Url = "/Content/Template/"+sname},
                            JsonRequestBehavior.AllowGet);
                    }
                    // Otherwise the copy goes under the server process account's personal folder,
                    // unless the directory named by FunctionHelper.folderSave exists, in which
                    // case that directory is used.
                    var folderNameLocltyUser = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                    if (System.IO.Directory.Exists(FunctionHelper.folderSave))
                    {
                        folderNameLocltyUser = FunctionHelper.folderSave;

                    }
                    //create gdproject directory 


                    string gdProject = folderNameLocltyUser + @"\GDVIETNAM";
                    // The subfolder is created on first use, because File.Create does not create
                    // missing directories.
                    if (!System.IO.Directory.Exists(gdProject))
                    {
                        System.IO.Directory.CreateDirectory(gdProject);
                    }

                    // The GUID suffix keeps each copy distinct, so repeated downloads never
                    // overwrite an earlier copy.
                    var nameFile = fname + Guid.NewGuid() + ".xlsx";
                    fname = Path.Combine(gdProject, nameFile);
                    using (var sourceStream = System.IO.File.OpenRead(templatePath))
                    {
                        using (var destinationStream =
                            System.IO.File.Create(Path.Combine(gdProject, nameFile)))
                        {
                            // The template is copied asynchronously, and both streams are disposed
                            // before the file is opened, so the copy is complete and no longer
                            // locked.
                            await sourceStream.CopyToAsync(destinationStream);
                        }
                    }

                    // Opens the copied workbook through the operating system shell on the machine
                    // running this code; the JSON reply carries no URL in this branch.
                    System.Diagnostics.Process.Start((fname ?? ""));
                    return Json(new {Status = 0, Notication = "Thao tác thành công"}, JsonRequestBehavior.AllowGet);
                }

                return Json(new {Status = -1, Notication = "Không tìm thấy tập tin mẫu trên hệ thống"},
                    JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                return Json(new {Status = -1, Notication = e.Message}, JsonRequestBehavior.AllowGet);
            }
        }

        [Session]
        [Authorize]
        public async Task<ActionResult> UploadFiles()
        {
            try
            {
                // Scholastic and class IDs come as form strings and are parsed only when the
                // reader is called, so a missing or non-numeric value throws there.
                string scholastic = Request.Form["scholastic"];
                string grade = Request.Form["grade"];
                var files = Request.Files;
                if (files.Count != 0)
                {
                    HttpPostedFileBase fileUpload = files[0];
                    string[] extArr = {".xlsx", ".xls"};
                    // The extension check is case-insensitive and accepts only .xlsx or .xls; the
                    // content itself is not inspected here.
                    if (Array.IndexOf(extArr, Path.GetExtension(fileUpload.FileName).ToLower()) == -1)
                    {
                        return Json(new {Status = -1, Notication = "Tập tin không phải excel"},
                            JsonRequestBehavior.AllowGet);
                    }

                    string url = Server.MapPath("~/Content/Upload/Import/Student/");
                    if (!System.IO.Directory.Exists(url))
                    {
                        System.IO.Directory.CreateDirectory(url);
                    }

                    // The upload is saved under its original file name, so two uploads with the
                    // same name at the same moment would share one path.
                    string path = Path.Combine(Server.MapPath("~/Content/Upload/Import/Student/"),
                        Path.GetFileName(fileUpload.FileName));
                    fileUpload.SaveAs(path);

                    int res;
                    string importErrors;
                    // The inner try/finally deletes the saved file even when parsing or reading
                    // throws; the exception then reaches the outer catch, which returns its
                    // message.
                    try
                    {
                        // Read excel and get data
                        res = ReadStudentsFromExcel(path, int.Parse(scholastic), int.Parse(grade),
                            out importErrors);
                    }
                    finally
                    {
                        // delete the file after the import, whether it succeeded or not
                        System.IO.File.Delete(Server.MapPath("~/Content/Upload/Import/Student/" + Path.GetFileName(fileUpload.FileName)));
                    }

                    // Zero imported rows counts as failure and returns only the error list, even
                    // when that list is empty.
                    if (res == 0)
                    {
                        return Json(
                            new
                            {
                                Status = -1, Notication = importErrors
                            },
                            JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        var Notication = "Import " + res + " học sinh thành công";
                        // A partial import still reports success, with the HTML error lines
                        // appended after the count so the client can show which rows were skipped.
                        if (importErrors.Length > 0)
                        {
                            Notication = Notication + ". Xảy ra các lỗi sau:  <br>" + importErrors;
                        }

                        return Json(
                            new
                            {
                                Status = 0, Notication = Notication
                            },
                            JsonRequestBehavior.AllowGet);
                    }
                }

                return Json(
                    new
                    {
                        Status = -1, Notication = "Vui lòng chọn tập tin cần tải lên"
                    },
                    JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                return Json(new {Status = -1, Notication = e.Message}, JsonRequestBehavior.AllowGet);
            }
        }


        [Authorize]
        private int ReadStudentsFromExcel(string fullPath, int scholastic, int grade, out string errorStudentImportData)
        {
            using (ExcelPackage package = new ExcelPackage(new FileInfo(fullPath)))
            {
                // Only the first worksheet is read; the sheet's used range sets the row span, and
                // its first row is skipped as the header.
                var sheet = package.Workbook.Worksheets[0];
                string errorImportData = "";
                int count = 0;
                for (var row = sheet.Dimension.Start.Row + 1; row <= sheet.Dimension.End.Row; row++)
                {
                    // Reading stops before row 3000, so at most rows up to 2999 are processed,
                    // whatever the sheet holds below them.
                    if (row == 3000)
                    {
                        break;
                    }

                    // The student code is read from the second column as displayed text and
                    // trimmed, so surrounding spaces do not stop the lookup.
                    var studentCode = sheet.Cells[row, 2].Text.Trim();
                    if (studentCode.Trim().Length == 0)
                    {
                        // Each problem adds one line ending in an HTML break and naming the sheet
                        // row, and processing continues with the next row instead of aborting.
                        errorImportData += "Mã học sinh trống, dòng " + row + "<br>";
                    }
                    else
                    {
                        // Students must already exist; the import only links known students to the
                        // class and never creates student records.
                        var studentData = _studentService.GetByCode(studentCode);
                        if (studentData == null)
                        {
                            errorImportData += "Thông tin học sinh chưa tồn tại, dòng " + row + "<br>";
                        }
                        else
                        {
                            // check year học của học sinh
                            var studentGrade = _studentGradeService.GetByStudentAndScholastic(studentData.ID, scholastic);
                            if (studentGrade != null)
                            {
                                errorImportData += "Năm học này học sinh " + studentData.FullName + " đã được chia lớp, dòng " + row + "<br>";
                            }
                            else
                            {
                                // Every imported row goes into the single class passed in, not a
                                // class named in the sheet.
                                StudentGrade entity = new StudentGrade()
                                {
                                    GradeId = grade,
                                    StudentId = studentData.ID,
                                };
                                entity.CreateBy = User.Identity.Name;
                                entity.ActiveBy = User.Identity.Name;

                                // Thêm mới thông tin phân lớp
                                if (_studentGradeService.Add(entity).Status)
                                {
                                    count++;
                                }
                                else
                                {
                                    errorImportData += "Phân lớp học sinh " + studentData.Code + " - " + studentData.FullName + " không thành công, dòng " + row + "<br>";
                                }
                            }
                        }
                    }
                }

                // The error text is handed back through the out parameter, and count holds the
                // number of rows actually linked; UploadFiles uses both.
                errorStudentImportData = errorImportData;
                return count;
            }
        }

        [Authorize]
        public bool CheckInternetConnection()
        {
            try
            {
                // Tries to open a read stream to a fixed external web address; if it opens, the
                // using blocks dispose both the stream and the client before true is returned.
                using (var client = new System.Net.WebClient())
                using (client.OpenRead("http://www.google.com"))
                    return true;
            }
            catch
            {
                // Any exception, such as a DNS, network or HTTP error, is treated as no
                // connection.
                return false;
            }
        }

    }
}
