/*
 * Serves the score pages for one grade and course: listing, creating, searching and editing
 * per-student score rows for three score types (TypeScore.HK1, HK2 and CN), then exporting them as
 * PDF. The Load actions add score rows for the grade's students when needed, re-read the list, map
 * it to ScoreViewModel and cache it in SessionHelper.ScoreGlobal. The Search actions filter that
 * cache, and UpdateScore edits one field, recomputes the row's average, patches the cache and
 * keeps the CN row in step with the HK1 and HK2 rows. PrinterScore fills ScoreGlobal and
 * SessionHelper.TitleScore, which ExportPDF and ExportPDFCN read, so it must run before either
 * export. Most actions take the course id from the "Course" request cookie rather than from a
 * parameter.
 */
using AutoMapper;
using DevExpress.XtraPrinting;
using TELRANOR.Model.Models;
using TELRANOR.Service;
using TELRANOR.Web.Common;
using TELRANOR.Web.Models;
using TELRANOR.Web.Report;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace TELRANOR.Web.Controllers
{
    /// <summary>
    /// Every action shares the session-held ScoreGlobal list, so whichever Load, Search, Update or
    /// Printer action ran last for this session decides what the next Search or export sees.
    /// </summary>
    public class ScoreController : Controller
    {
        /// <summary>
        /// Used only by Index, to list active scholastic records for the filter and pick the first
        /// one.
        /// </summary>
        private IScholasticService _scholasticService;
        /// <summary>
        /// Supplies the student-to-grade links that the Load and Search actions turn into new score
        /// rows.
        /// </summary>
        private IStudentGradeService _studentGradeService;
        /// <summary>
        /// Resolves grades, both for the filter lists and for the grade-group lookup in
        /// LoadCourseByGrade.
        /// </summary>
        private IGradeService _gradeService;
        private IStudentService _studentService;
        private ICourseService _courseService;
        /// <summary>
        /// Every read and write of score rows goes through this service; Add and Update return a
        /// result object whose Status tells whether the write worked.
        /// </summary>
        private IScoreService _scoreService;
        /// <summary>
        /// Read only by PrinterScore, to get the school details printed in the report header.
        /// </summary>
        private IGradeGroupService _gradeGroupService;
        /// <summary>
        /// Maps Score entities to ScoreViewModel; every list stored in ScoreGlobal and every row
        /// sent to a score view passes through it.
        /// </summary>
        private readonly IMapper _mapper;
        /// <summary>
        /// Set per export call in ExportPDF and used only within that call; holding it in a field
        /// keeps no state between requests, since the framework normally builds a new controller
        /// instance for each request.
        /// </summary>
        private rptScoreHK rpt;
        /// <summary>
        /// The year-total counterpart of rpt, built only in ExportPDFCN.
        /// </summary>
        private rptScoreCN rptCN;
        /// <summary>
        /// All collaborators are injected; the class never constructs a service itself, so tests or
        /// other hosts can supply their own implementations.
        /// </summary>
        public ScoreController(IGradeService gradeService, IScholasticService scholasticService, IStudentService studentService, ICourseService courseService, IScoreService scoreService, IStudentGradeService studentGradeService, IGradeGroupService gradeGroupService, IMapper mapper)
        {
            _gradeService = gradeService;
            _scholasticService = scholasticService;
            _studentService = studentService;
            _courseService = courseService;
            _scoreService = scoreService;
            _studentGradeService = studentGradeService;
            _gradeGroupService = gradeGroupService;
            _mapper = mapper;
        }

        // GET: Score
        [Session]
        [Authorize]
        public ActionResult Index()
        {
            // Tags the request with the "Score" menu key for the view; it is set before any check
            // so it is present even when no data is found.
            ViewBag.Menu = "Score";
            // The page only gets filters and data if at least one active course exists; otherwise
            // it falls straight to the model-less View at the end.
            if(_courseService.GetAllByActive(true).Count() > 0)
            {
                // The first active scholastic record, in the order the service returns them,
                // becomes the default selection for the whole page.
                var listScholastic = _scholasticService.GetAllByActive(true);
                if (listScholastic.Count() > 0)
                {
                    // Safe to read .ID here because the count check above guarantees a first
                    // element.
                    var scholasticId = listScholastic.FirstOrDefault().ID;
                    var listGrade = _gradeService.GetAllByScholastic(scholasticId);
                    // The full scholastic list and the chosen id are both handed to the view so
                    // the filter can render its options with the default already selected.
                    ViewBag.ScholasticScoreFilterData = listScholastic.ToList();
                    ViewBag.ScholasticScoreFilterDataID = listScholastic.FirstOrDefault().ID;
                    // With no grades for that scholastic record the page still gets the scholastic
                    // filter but no grade filter and no scores.
                    if (listGrade.Count() > 0)
                    {
                        // Unlike LoadGradeDataFilter, this list is not sorted by Number, so the
                        // default grade is the first one the service returns.
                        ViewBag.SubClassFilterData = listGrade.ToList();
                        ViewBag.SubClassFilterDataID = listGrade.FirstOrDefault().ID;

                        // The course comes from the "Course" cookie; a missing or non-numeric
                        // cookie falls back to course id 0 instead of throwing, so the query
                        // simply runs for course 0, while the Load actions would throw and render
                        // an empty partial.
                        var listScore = _scoreService.GetAllByScholasticAndGradeCourseType(listScholastic.FirstOrDefault().ID, listGrade.FirstOrDefault().ID, int.TryParse(HttpContext.Request.Cookies["Course"]?.Value, out int course) ? course : 0, TypeScore.HK1);
                        if (listScore.Count() > 0)
                        {
                            var listScoreViewModel = _mapper.Map<IEnumerable<Score>, IEnumerable<ScoreViewModel>>(listScore);
                            // Seeds the session cache so that a later Search or UpdateScore can
                            // work without a fresh database read.
                            SessionHelper.ScoreGlobal = listScoreViewModel.ToList();
                            return View(listScoreViewModel);
                        }
                    }
                }
            }
            // Reached when any of the nested checks fails; the view then gets no model, although
            // the ViewBag filter data set so far is still present.
            return View();
        }

        [Authorize]
        public ActionResult LoadGradeDataFilter(int id)
        {
            // Returns the grade drop-down partial for a scholastic id chosen on the client.
            try
            {
                var listGrade = _gradeService.GetAllByScholastic(id);
                // Sorting by Number gives the drop-down a stable order, for example grades
                // numbered 3, 1, 2 come out 1, 2, 3.
                ViewBag.SubClassFilterData = listGrade.OrderBy(x => x.Number).ToList();
                return PartialView("ComboboxGradeScorePartital");
            }
            catch (Exception)
            {
                // On any failure the same partial is rendered, but without
                // ViewBag.SubClassFilterData set, so the client gets an empty combo box rather
                // than an error.
                return PartialView("ComboboxGradeScorePartital");
            }
        }

        [Authorize]
        public ActionResult LoadCourseByGrade(int grade)
        {
            // Builds the course drop-down for a grade from the session's course list, not from the
            // database.
            try
            {
                var gradeModel = _gradeService.GetById(grade);
                // Keeps only courses whose GradeGroupId equals the grade's group ID; if GetById
                // returns no grade, reading GradeGroup throws and the catch below renders the
                // combo empty.
                ViewBag.CourseScoreFilterData = SessionHelper.Information.Courses.Where(x => x.GradeGroupId == gradeModel.GradeGroup.ID).ToList();
                return PartialView("ComboboxCourseScorePartital");
            }
            catch (Exception)
            {
                return PartialView("ComboboxCourseScorePartital");
            }
        }

        /// <summary>
        /// Loads the HK1 score list for a scholastic record and grade, adding score rows for the
        /// grade's students before reading it back.
        /// </summary>
        [Authorize]
        public ActionResult LoadDataScoreHKI(int scholastic, int grade)
        {
            try
            {
                // Only the grade id is passed to the student lookup; the scholastic parameter is
                // used for the score queries that follow.
                var listStudent = _studentGradeService.GetAllByScholasticAndGrade(grade).ToList();
                // With no students in the grade nothing is created and the empty partial at the
                // end of the try block is returned.
                if (listStudent.Count() > 0)
                {
                    var listStudentID = listStudent.Select(x => x.StudentId).ToList();
                    // int.Parse throws when the "Course" cookie is absent or not a number; the
                    // catch then returns the empty partial, so a missing cookie shows as an empty
                    // table.
                    var listHasScore = _scoreService.GetExistByListStudent(listStudentID, scholastic, grade, int.Parse(HttpContext.Request.Cookies["Course"].Value), TypeScore.HK1).ToList();

                    List<int> listIDWaitForInsert = new List<int>();
                    string msgError = "";
                    // When the grade has no HK1 rows yet for this course, one row is created per
                    // student.
                    if (listHasScore.Count() == 0)
                    {
                        foreach (var item in listStudent)
                        {
                            // Code, FullName and BirthDay are copied from the student record into
                            // the score row, so the row carries its own copy of these values; the
                            // point fields are left unset.
                            var scoreModel = new Score()
                            {
                                ScholasticId = scholastic,
                                GradeId = grade,
                                CourseId = int.Parse(HttpContext.Request.Cookies["Course"].Value),
                                StudentId = item.StudentId,
                                Code = item.Student.Code,
                                FullName = item.Student.FullName,
                                BirthDay = item.Student.BirthDay,
                                Type = TypeScore.HK1,
                                CreateBy = User.Identity.Name,
                                ActiveBy = User.Identity.Name
                            };
                            // Each row is added on its own; a failed Add does not stop the loop,
                            // so one bad student leaves the others' rows created.
                            var resultModel = _scoreService.Add(scoreModel);
                            if (resultModel.Status == true)
                            {
                                listIDWaitForInsert.Add(resultModel.ID);
                            }
                            else
                            {
                                msgError = msgError + "Khởi tạo dữ liệu cho " + item.Student.Code + " - " + item.Student.FullName + " không thành công: " + resultModel.Notication + "<br>";
                            }
                        }
                    }
                    else
                    {
                        var listIDHaveScore = listHasScore.Select(x => x.ID).ToList();
                        var listStudentNotHaveScore = listStudent.Where(x => !listIDHaveScore.Contains(x.StudentId)).ToList();
                        if (listStudentNotHaveScore.Count() > 0)
                        {
                            foreach(var item in listStudentNotHaveScore)
                            {
                                var scoreModel = new Score()
                                {
                                    ScholasticId = scholastic,
                                    GradeId = grade,
                                    CourseId = int.Parse(HttpContext.Request.Cookies["Course"].Value),
                                    StudentId = item.StudentId,
                                    Code = item.Student.Code,
                                    FullName = item.Student.FullName,
                                    BirthDay = item.Student.BirthDay,
                                    Type = TypeScore.HK1,
                                    CreateBy = User.Identity.Name,
                                    ActiveBy = User.Identity.Name
                                };
                                var resultModel = _scoreService.Add(scoreModel);
                                if (resultModel.Status == true)
                                {
                                    listIDWaitForInsert.Add(resultModel.ID);
                                }
                                else
                                {
                                    msgError = msgError + "Khởi tạo dữ liệu cho " + item.Student.Code + " - " + item.Student.FullName + " không thành công: " + resultModel.Notication + "<br>";
                                }
                            }
                        }
                    }

                    // Read again after the inserts so the rows just added appear in the list shown
                    // to the user.
                    var listScore = _scoreService.GetAllByScholasticAndGradeCourseType(scholastic, grade, int.Parse(HttpContext.Request.Cookies["Course"].Value), TypeScore.HK1);
                    if (listScore.Count() > 0)
                    {
                        var listScoreViewModel = _mapper.Map<IEnumerable<Score>, IEnumerable<ScoreViewModel>>(listScore);
                        // Overwrites whatever the session cache held before with this HK1 list;
                        // Search, UpdateScore and the exports will now work on it.
                        SessionHelper.ScoreGlobal = listScoreViewModel.ToList();
                        return PartialView("ContentScoreHKIPartital", listScoreViewModel.ToList());
                    }
                    // Students exist but no score rows could be read back, for example when every
                    // Add failed.
                    return PartialView("ContentScoreHKIPartital");
                }
                return PartialView("ContentScoreHKIPartital");
            }
            catch (Exception ex)
            {
                // Any exception, including a cookie parse failure or a null Student on a link,
                // produces the same empty partial with no message.
                return PartialView("ContentScoreHKIPartital");
            }
        }

        /// <summary>
        /// Same steps as LoadDataScoreHKI, with every row created and read as TypeScore.HK2 and
        /// rendered by the HK2 partial.
        /// </summary>
        [Authorize]
        public ActionResult LoadDataScoreHKII(int scholastic, int grade)
        {
            try
            {
                var listStudent = _studentGradeService.GetAllByScholasticAndGrade(grade).ToList();
                if (listStudent.Count() > 0)
                {
                    var listStudentID = listStudent.Select(x => x.StudentId).ToList();
                    // Existing HK2 rows decide which branch below runs: none means every student
                    // of the grade gets a new row.
                    var listHasScore = _scoreService.GetExistByListStudent(listStudentID, scholastic, grade, int.Parse(HttpContext.Request.Cookies["Course"].Value), TypeScore.HK2).ToList();

                    List<int> listIDWaitForInsert = new List<int>();
                    string msgError = "";
                    if (listHasScore.Count() == 0)
                    {
                        foreach (var item in listStudent)
                        {
                            // Same snapshot of student fields as the HK1 seeding, but typed
                            // TypeScore.HK2.
                            var scoreModel = new Score()
                            {
                                ScholasticId = scholastic,
                                GradeId = grade,
                                CourseId = int.Parse(HttpContext.Request.Cookies["Course"].Value),
                                StudentId = item.StudentId,
                                Code = item.Student.Code,
                                FullName = item.Student.FullName,
                                BirthDay = item.Student.BirthDay,
                                Type = TypeScore.HK2,
                                CreateBy = User.Identity.Name,
                                ActiveBy = User.Identity.Name
                            };
                            var resultModel = _scoreService.Add(scoreModel);
                            if (resultModel.Status == true)
                            {
                                listIDWaitForInsert.Add(resultModel.ID);
                            }
                            else
                            {
                                msgError = msgError + "Khởi tạo dữ liệu cho " + item.Student.Code + " - " + item.Student.FullName + " không thành công: " + resultModel.Notication + "<br>";
                            }
                        }
                    }
                    else
                    {
                        var listIDHaveScore = listHasScore.Select(x => x.ID).ToList();
                        var listStudentNotHaveScore = listStudent.Where(x => !listIDHaveScore.Contains(x.StudentId)).ToList();
                        if (listStudentNotHaveScore.Count() > 0)
                        {
                            foreach (var item in listStudentNotHaveScore)
                            {
                                var scoreModel = new Score()
                                {
                                    ScholasticId = scholastic,
                                    GradeId = grade,
                                    CourseId = int.Parse(HttpContext.Request.Cookies["Course"].Value),
                                    StudentId = item.StudentId,
                                    Code = item.Student.Code,
                                    FullName = item.Student.FullName,
                                    BirthDay = item.Student.BirthDay,
                                    Type = TypeScore.HK2,
                                    CreateBy = User.Identity.Name,
                                    ActiveBy = User.Identity.Name
                                };
                                var resultModel = _scoreService.Add(scoreModel);
                                if (resultModel.Status == true)
                                {
                                    listIDWaitForInsert.Add(resultModel.ID);
                                }
                                else
                                {
                                    msgError = msgError + "Khởi tạo dữ liệu cho " + item.Student.Code + " - " + item.Student.FullName + " không thành công: " + resultModel.Notication + "<br>";
                                }
                            }
                        }
                    }

                    // After this call the session cache holds the HK2 list, replacing any HK1 or
                    // CN list from earlier requests.
                    var listScore = _scoreService.GetAllByScholasticAndGradeCourseType(scholastic, grade, int.Parse(HttpContext.Request.Cookies["Course"].Value), TypeScore.HK2);
                    if (listScore.Count() > 0)
                    {
                        var listScoreViewModel = _mapper.Map<IEnumerable<Score>, IEnumerable<ScoreViewModel>>(listScore);
                        SessionHelper.ScoreGlobal = listScoreViewModel.ToList();
                        return PartialView("ContentScoreHKIIPartital", listScoreViewModel.ToList());
                    }
                    return PartialView("ContentScoreHKIIPartital");
                }
                return PartialView("ContentScoreHKIIPartital");
            }
            catch (Exception ex)
            {
                // Errors, including a missing "Course" cookie, yield the HK2 partial with no
                // model.
                return PartialView("ContentScoreHKIIPartital");
            }
        }

        /// <summary>
        /// Same steps again for the year rows of TypeScore.CN; UpdateScore also creates CN rows on
        /// its own once both term averages exist.
        /// </summary>
        [Authorize]
        public ActionResult LoadDataScoreCN(int scholastic, int grade)
        {
            try
            {
                var listStudent = _studentGradeService.GetAllByScholasticAndGrade(grade).ToList();
                if (listStudent.Count() > 0)
                {
                    var listStudentID = listStudent.Select(x => x.StudentId).ToList();
                    // CN rows are looked up with the same scholastic, grade and course filter as
                    // the term rows.
                    var listHasScore = _scoreService.GetExistByListStudent(listStudentID, scholastic, grade, int.Parse(HttpContext.Request.Cookies["Course"].Value), TypeScore.CN).ToList();

                    List<int> listIDWaitForInsert = new List<int>();
                    string msgError = "";
                    if (listHasScore.Count() == 0)
                    {
                        foreach (var item in listStudent)
                        {
                            // A year row created here starts with all points unset; UpdateScore
                            // fills PointDDGGK, PointDDGCK and PointDTBMHK from the term averages
                            // later.
                            var scoreModel = new Score()
                            {
                                ScholasticId = scholastic,
                                GradeId = grade,
                                CourseId = int.Parse(HttpContext.Request.Cookies["Course"].Value),
                                StudentId = item.StudentId,
                                Code = item.Student.Code,
                                FullName = item.Student.FullName,
                                BirthDay = item.Student.BirthDay,
                                Type = TypeScore.CN,
                                CreateBy = User.Identity.Name,
                                ActiveBy = User.Identity.Name
                            };
                            var resultModel = _scoreService.Add(scoreModel);
                            if (resultModel.Status == true)
                            {
                                listIDWaitForInsert.Add(resultModel.ID);
                            }
                            else
                            {
                                msgError = msgError + "Khởi tạo dữ liệu cho " + item.Student.Code + " - " + item.Student.FullName + " không thành công: " + resultModel.Notication + "<br>";
                            }
                        }
                    }
                    else
                    {
                        var listIDHaveScore = listHasScore.Select(x => x.ID).ToList();
                        var listStudentNotHaveScore = listStudent.Where(x => !listIDHaveScore.Contains(x.StudentId)).ToList();
                        if (listStudentNotHaveScore.Count() > 0)
                        {
                            foreach (var item in listStudentNotHaveScore)
                            {
                                var scoreModel = new Score()
                                {
                                    ScholasticId = scholastic,
                                    GradeId = grade,
                                    CourseId = int.Parse(HttpContext.Request.Cookies["Course"].Value),
                                    StudentId = item.StudentId,
                                    Code = item.Student.Code,
                                    FullName = item.Student.FullName,
                                    BirthDay = item.Student.BirthDay,
                                    Type = TypeScore.CN,
                                    CreateBy = User.Identity.Name,
                                    ActiveBy = User.Identity.Name
                                };
                                var resultModel = _scoreService.Add(scoreModel);
                                if (resultModel.Status == true)
                                {
                                    listIDWaitForInsert.Add(resultModel.ID);
                                }
                                else
                                {
                                    msgError = msgError + "Khởi tạo dữ liệu cho " + item.Student.Code + " - " + item.Student.FullName + " không thành công: " + resultModel.Notication + "<br>";
                                }
                            }
                        }
                    }

                    // The CN list read here becomes the session cache, which ExportPDFCN prints
                    // after PrinterScore has set the report header.
                    var listScore = _scoreService.GetAllByScholasticAndGradeCourseType(scholastic, grade, int.Parse(HttpContext.Request.Cookies["Course"].Value), TypeScore.CN);
                    if (listScore.Count() > 0)
                    {
                        var listScoreViewModel = _mapper.Map<IEnumerable<Score>, IEnumerable<ScoreViewModel>>(listScore);
                        SessionHelper.ScoreGlobal = listScoreViewModel.ToList();
                        return PartialView("ContentScoreCNPartital", listScoreViewModel.ToList());
                    }
                    return PartialView("ContentScoreCNPartital");
                }
                return PartialView("ContentScoreCNPartital");
            }
            catch (Exception ex)
            {
                // Any failure returns the CN partial empty.
                return PartialView("ContentScoreCNPartital");
            }
        }

        /// <summary>
        /// Filters HK1 rows by name or code, using the session cache when it has any rows.
        /// </summary>
        [Authorize]
        public ActionResult SearchDataScoreHKI(string search, int scholastic, int grade)
        {
            try
            {
                // Whenever the cache holds rows it is filtered as it stands; scholastic, grade and
                // the cookie course are only consulted when the cache is null or empty.
                if(SessionHelper.ScoreGlobal != null && SessionHelper.ScoreGlobal.Count() > 0)
                {
                    // Match is case-insensitive substring on FullName or Code after trimming the
                    // term, e.g. search " an " becomes "an" and matches a FullName "Tran An" or a
                    // Code "AN01"; a null search or null FullName throws and the catch returns the
                    // empty partial.
                    var listScore = SessionHelper.ScoreGlobal.Where(x => x.FullName.ToLower().Contains(search.ToLower().Trim()) || x.Code.ToLower().Contains(search.ToLower().Trim())).ToList();
                    return PartialView("ContentScoreHKIPartital", listScore);
                }
                else
                {
                    // Cache empty: the same add-then-read sequence as LoadDataScoreHKI runs before
                    // filtering.
                    var listStudent = _studentGradeService.GetAllByScholasticAndGrade(grade).ToList();
                    if (listStudent.Count() > 0)
                    {
                        var listStudentID = listStudent.Select(x => x.StudentId).ToList();
                        // Reads the course from the cookie with int.Parse, so a missing cookie
                        // ends in the catch block.
                        var listHasScore = _scoreService.GetExistByListStudent(listStudentID, scholastic, grade, int.Parse(HttpContext.Request.Cookies["Course"].Value), TypeScore.HK1).ToList();

                        List<int> listIDWaitForInsert = new List<int>();
                        string msgError = "";
                        if (listHasScore.Count() == 0)
                        {
                            foreach (var item in listStudent)
                            {
                                // Same HK1 row snapshot as in LoadDataScoreHKI.
                                var scoreModel = new Score()
                                {
                                    ScholasticId = scholastic,
                                    GradeId = grade,
                                    CourseId = int.Parse(HttpContext.Request.Cookies["Course"].Value),
                                    StudentId = item.StudentId,
                                    Code = item.Student.Code,
                                    FullName = item.Student.FullName,
                                    BirthDay = item.Student.BirthDay,
                                    Type = TypeScore.HK1,
                                    CreateBy = User.Identity.Name,
                                    ActiveBy = User.Identity.Name
                                };
                                // A failed Add is skipped and the loop moves to the next student.
                                var resultModel = _scoreService.Add(scoreModel);
                                if (resultModel.Status == true)
                                {
                                    listIDWaitForInsert.Add(resultModel.ID);
                                }
                                else
                                {
                                    msgError = msgError + "Khởi tạo dữ liệu cho " + item.Student.Code + " - " + item.Student.FullName + " không thành công: " + resultModel.Notication + "<br>";
                                }
                            }
                        }
                        else
                        {
                            var listIDHaveScore = listHasScore.Select(x => x.ID).ToList();
                            var listStudentNotHaveScore = listStudent.Where(x => !listIDHaveScore.Contains(x.StudentId)).ToList();
                            if (listStudentNotHaveScore.Count() > 0)
                            {
                                foreach (var item in listStudentNotHaveScore)
                                {
                                    var scoreModel = new Score()
                                    {
                                        ScholasticId = scholastic,
                                        GradeId = grade,
                                        CourseId = int.Parse(HttpContext.Request.Cookies["Course"].Value),
                                        StudentId = item.StudentId,
                                        Code = item.Student.Code,
                                        FullName = item.Student.FullName,
                                        BirthDay = item.Student.BirthDay,
                                        Type = TypeScore.HK1,
                                        CreateBy = User.Identity.Name,
                                        ActiveBy = User.Identity.Name
                                    };
                                    var resultModel = _scoreService.Add(scoreModel);
                                    if (resultModel.Status == true)
                                    {
                                        listIDWaitForInsert.Add(resultModel.ID);
                                    }
                                    else
                                    {
                                        msgError = msgError + "Khởi tạo dữ liệu cho " + item.Student.Code + " - " + item.Student.FullName + " không thành công: " + resultModel.Notication + "<br>";
                                    }
                                }
                            }
                        }

                        // Reads the full HK1 list after seeding so the filter below runs on every
                        // row, not only the new ones.
                        var listScore = _scoreService.GetAllByScholasticAndGradeCourseType(scholastic, grade, int.Parse(HttpContext.Request.Cookies["Course"].Value), TypeScore.HK1);
                        if (listScore.Count() > 0)
                        {
                            // The unfiltered list is cached, not the search result, so a later
                            // search with a different term still sees every row.
                            SessionHelper.ScoreGlobal = _mapper.Map<IEnumerable<Score>, IEnumerable<ScoreViewModel>>(listScore).ToList();
                            // Same trimmed, lower-case Contains test on FullName or Code as the
                            // cached path above.
                            var listResult = SessionHelper.ScoreGlobal.Where(x => x.FullName.ToLower().Contains(search.ToLower().Trim()) || x.Code.ToLower().Contains(search.ToLower().Trim())).ToList();
                            return PartialView("ContentScoreHKIPartital", listResult.ToList());
                        }
                        return PartialView("ContentScoreHKIPartital");
                    }
                    return PartialView("ContentScoreHKIPartital");
                }
            }
            catch (Exception ex)
            {
                // Any failure yields the HK1 partial with no rows.
                return PartialView("ContentScoreHKIPartital");
            }
        }

        /// <summary>
        /// HK2 twin of SearchDataScoreHKI; note that a non-empty cache filled by another score type
        /// is filtered as is, because the cache carries no type.
        /// </summary>
        [Authorize]
        public ActionResult SearchDataScoreHKII(string search, int scholastic, int grade)
        {
            try
            {
                if (SessionHelper.ScoreGlobal != null && SessionHelper.ScoreGlobal.Count() > 0)
                {
                    // Case-insensitive substring match on FullName or Code against the trimmed
                    // term.
                    var listScore = SessionHelper.ScoreGlobal.Where(x => x.FullName.ToLower().Contains(search.ToLower().Trim()) || x.Code.ToLower().Contains(search.ToLower().Trim())).ToList();
                    return PartialView("ContentScoreHKIIPartital", listScore);
                }
                else
                {
                    // Cache empty: HK2 rows are added and read back as in LoadDataScoreHKII.
                    var listStudent = _studentGradeService.GetAllByScholasticAndGrade(grade).ToList();
                    if (listStudent.Count() > 0)
                    {
                        var listStudentID = listStudent.Select(x => x.StudentId).ToList();
                        // The "Course" cookie is parsed strictly here; absent means the catch
                        // path.
                        var listHasScore = _scoreService.GetExistByListStudent(listStudentID, scholastic, grade, int.Parse(HttpContext.Request.Cookies["Course"].Value), TypeScore.HK2).ToList();

                        List<int> listIDWaitForInsert = new List<int>();
                        string msgError = "";
                        if (listHasScore.Count() == 0)
                        {
                            foreach (var item in listStudent)
                            {
                                // New rows are typed TypeScore.HK2 and copy the student's code,
                                // name and birthday.
                                var scoreModel = new Score()
                                {
                                    ScholasticId = scholastic,
                                    GradeId = grade,
                                    CourseId = int.Parse(HttpContext.Request.Cookies["Course"].Value),
                                    StudentId = item.StudentId,
                                    Code = item.Student.Code,
                                    FullName = item.Student.FullName,
                                    BirthDay = item.Student.BirthDay,
                                    Type = TypeScore.HK2,
                                    CreateBy = User.Identity.Name,
                                    ActiveBy = User.Identity.Name
                                };
                                var resultModel = _scoreService.Add(scoreModel);
                                if (resultModel.Status == true)
                                {
                                    listIDWaitForInsert.Add(resultModel.ID);
                                }
                                else
                                {
                                    msgError = msgError + "Khởi tạo dữ liệu cho " + item.Student.Code + " - " + item.Student.FullName + " không thành công: " + resultModel.Notication + "<br>";
                                }
                            }
                        }
                        else
                        {
                            var listIDHaveScore = listHasScore.Select(x => x.ID).ToList();
                            var listStudentNotHaveScore = listStudent.Where(x => !listIDHaveScore.Contains(x.StudentId)).ToList();
                            if (listStudentNotHaveScore.Count() > 0)
                            {
                                foreach (var item in listStudentNotHaveScore)
                                {
                                    var scoreModel = new Score()
                                    {
                                        ScholasticId = scholastic,
                                        GradeId = grade,
                                        CourseId = int.Parse(HttpContext.Request.Cookies["Course"].Value),
                                        StudentId = item.StudentId,
                                        Code = item.Student.Code,
                                        FullName = item.Student.FullName,
                                        BirthDay = item.Student.BirthDay,
                                        Type = TypeScore.HK2,
                                        CreateBy = User.Identity.Name,
                                        ActiveBy = User.Identity.Name
                                    };
                                    var resultModel = _scoreService.Add(scoreModel);
                                    if (resultModel.Status == true)
                                    {
                                        listIDWaitForInsert.Add(resultModel.ID);
                                    }
                                    else
                                    {
                                        msgError = msgError + "Khởi tạo dữ liệu cho " + item.Student.Code + " - " + item.Student.FullName + " không thành công: " + resultModel.Notication + "<br>";
                                    }
                                }
                            }
                        }

                        // Full HK2 list after seeding, before filtering.
                        var listScore = _scoreService.GetAllByScholasticAndGradeCourseType(scholastic, grade, int.Parse(HttpContext.Request.Cookies["Course"].Value), TypeScore.HK2);
                        if (listScore.Count() > 0)
                        {
                            // The whole HK2 list is cached, not the filtered subset.
                            SessionHelper.ScoreGlobal = _mapper.Map<IEnumerable<Score>, IEnumerable<ScoreViewModel>>(listScore).ToList();
                            // Filters the fresh cache with the same trimmed, lower-case test.
                            var listResult = SessionHelper.ScoreGlobal.Where(x => x.FullName.ToLower().Contains(search.ToLower().Trim()) || x.Code.ToLower().Contains(search.ToLower().Trim())).ToList();
                            return PartialView("ContentScoreHKIIPartital", listResult.ToList());
                        }
                        return PartialView("ContentScoreHKIIPartital");
                    }
                    return PartialView("ContentScoreHKIIPartital");
                }
            }
            catch (Exception ex)
            {
                // Errors render the HK2 partial without a model.
                return PartialView("ContentScoreHKIIPartital");
            }
        }

        /// <summary>
        /// CN twin of the search actions, rendering the year-total partial.
        /// </summary>
        [Authorize]
        public ActionResult SearchDataScoreCN(string search, int scholastic, int grade)
        {
            try
            {
                if (SessionHelper.ScoreGlobal != null && SessionHelper.ScoreGlobal.Count() > 0)
                {
                    // The same name-or-code substring filter, applied to whatever rows the cache
                    // holds.
                    var listScore = SessionHelper.ScoreGlobal.Where(x => x.FullName.ToLower().Contains(search.ToLower().Trim()) || x.Code.ToLower().Contains(search.ToLower().Trim())).ToList();
                    return PartialView("ContentScoreCNPartital", listScore);
                }
                else
                {
                    // Cache empty: CN rows are added and read back as in LoadDataScoreCN.
                    var listStudent = _studentGradeService.GetAllByScholasticAndGrade(grade).ToList();
                    if (listStudent.Count() > 0)
                    {
                        var listStudentID = listStudent.Select(x => x.StudentId).ToList();
                        // Strict cookie parse; a missing course ends in the catch.
                        var listHasScore = _scoreService.GetExistByListStudent(listStudentID, scholastic, grade, int.Parse(HttpContext.Request.Cookies["Course"].Value), TypeScore.CN).ToList();

                        List<int> listIDWaitForInsert = new List<int>();
                        string msgError = "";
                        if (listHasScore.Count() == 0)
                        {
                            foreach (var item in listStudent)
                            {
                                // New CN rows start with no points; UpdateScore fills them from
                                // the term averages.
                                var scoreModel = new Score()
                                {
                                    ScholasticId = scholastic,
                                    GradeId = grade,
                                    CourseId = int.Parse(HttpContext.Request.Cookies["Course"].Value),
                                    StudentId = item.StudentId,
                                    Code = item.Student.Code,
                                    FullName = item.Student.FullName,
                                    BirthDay = item.Student.BirthDay,
                                    Type = TypeScore.CN,
                                    CreateBy = User.Identity.Name,
                                    ActiveBy = User.Identity.Name
                                };
                                var resultModel = _scoreService.Add(scoreModel);
                                if (resultModel.Status == true)
                                {
                                    listIDWaitForInsert.Add(resultModel.ID);
                                }
                                else
                                {
                                    msgError = msgError + "Khởi tạo dữ liệu cho " + item.Student.Code + " - " + item.Student.FullName + " không thành công: " + resultModel.Notication + "<br>";
                                }
                            }
                        }
                        else
                        {
                            var listIDHaveScore = listHasScore.Select(x => x.ID).ToList();
                            var listStudentNotHaveScore = listStudent.Where(x => !listIDHaveScore.Contains(x.StudentId)).ToList();
                            if (listStudentNotHaveScore.Count() > 0)
                            {
                                foreach (var item in listStudentNotHaveScore)
                                {
                                    var scoreModel = new Score()
                                    {
                                        ScholasticId = scholastic,
                                        GradeId = grade,
                                        CourseId = int.Parse(HttpContext.Request.Cookies["Course"].Value),
                                        StudentId = item.StudentId,
                                        Code = item.Student.Code,
                                        FullName = item.Student.FullName,
                                        BirthDay = item.Student.BirthDay,
                                        Type = TypeScore.CN,
                                        CreateBy = User.Identity.Name,
                                        ActiveBy = User.Identity.Name
                                    };
                                    var resultModel = _scoreService.Add(scoreModel);
                                    if (resultModel.Status == true)
                                    {
                                        listIDWaitForInsert.Add(resultModel.ID);
                                    }
                                    else
                                    {
                                        msgError = msgError + "Khởi tạo dữ liệu cho " + item.Student.Code + " - " + item.Student.FullName + " không thành công: " + resultModel.Notication + "<br>";
                                    }
                                }
                            }
                        }

                        // Full CN list after seeding, before filtering.
                        var listScore = _scoreService.GetAllByScholasticAndGradeCourseType(scholastic, grade, int.Parse(HttpContext.Request.Cookies["Course"].Value), TypeScore.CN);
                        if (listScore.Count() > 0)
                        {
                            // Caches the full CN list so ExportPDFCN can print it after
                            // PrinterScore.
                            SessionHelper.ScoreGlobal = _mapper.Map<IEnumerable<Score>, IEnumerable<ScoreViewModel>>(listScore).ToList();
                            // Filters the fresh cache with the same trimmed, lower-case test.
                            var listResult = SessionHelper.ScoreGlobal.Where(x => x.FullName.ToLower().Contains(search.ToLower().Trim()) || x.Code.ToLower().Contains(search.ToLower().Trim())).ToList();
                            return PartialView("ContentScoreCNPartital", listResult.ToList());
                        }
                        return PartialView("ContentScoreCNPartital");
                    }
                    return PartialView("ContentScoreCNPartital");
                }
            }
            catch (Exception ex)
            {
                // Errors render the CN partial without a model.
                return PartialView("ContentScoreCNPartital");
            }
        }

        /// <summary>
        /// Sets one point field of a score row, recomputes that row's average and, for HK1 or HK2
        /// rows, updates the matching CN row; answers JSON with Result 0 on success and -1 on
        /// failure.
        /// </summary>
        [Authorize]
        [HttpPost]
        public ActionResult UpdateScore(int id, string name, decimal point)
        {
            try
            {
                var score = _scoreService.GetById(id);
                // The row must exist and its CourseId must be one of the courses in the session's
                // Information, otherwise the "not found" JSON is returned and nothing is written.
                if (score != null && SessionHelper.Information.Courses.Any(x => x.ID == score.CourseId))
                {
                    // Weights used twice: in the term average the mid-term point counts 2 and the
                    // final point 3, and in the year average HK2 counts 2 against HK1's 1, divided
                    // by 3.
                    int integer = 2;
                    int denominator = 3;
                    // name selects which property to change; a name matching none of the seven
                    // leaves every point as it was, but the average is still recomputed and the
                    // row still saved.
                    if (name == "PointDDGTXOne")
                    {
                        // -1 is the client's signal to clear the field to null rather than store
                        // -1 as a point.
                        if (point == -1)
                        {
                            score.PointDDGTXOne = null;
                        }
                        else
                        {
                            score.PointDDGTXOne = point;
                        }
                    }
                    if (name == "PointDDGTXTwo")
                    {
                        if (point == -1)
                        {
                            score.PointDDGTXTwo = null;
                        }
                        else
                        {
                            score.PointDDGTXTwo = point;
                        }
                    }
                    if (name == "PointDDGTXThree")
                    {
                        if (point == -1)
                        {
                            score.PointDDGTXThree = null;
                        }
                        else
                        {
                            score.PointDDGTXThree = point;
                        }
                    }
                    if (name == "PointDDGTXFour")
                    {
                        if (point == -1)
                        {
                            score.PointDDGTXFour = null;
                        }
                        else
                        {
                            score.PointDDGTXFour = point;
                        }
                    }
                    if (name == "PointDDGTXFive")
                    {
                        if (point == -1)
                        {
                            score.PointDDGTXFive = null;
                        }
                        else
                        {
                            score.PointDDGTXFive = point;
                        }
                    }
                    // The mid-term point, weighted by integer (2) in the average below.
                    if (name == "PointDDGGK")
                    {
                        if (point == -1)
                        {
                            score.PointDDGGK = null;
                        }
                        else
                        {
                            score.PointDDGGK = point;
                        }
                    }
                    // The final point, weighted by denominator (3) in the average below.
                    if (name == "PointDDGCK")
                    {
                        if (point == -1)
                        {
                            score.PointDDGCK = null;
                        }
                        else
                        {
                            score.PointDDGCK = point;
                        }
                    }

                    // An average is only computed when both PointDDGGK and PointDDGCK are set and
                    // at least one of the five PointDDGTX fields is set; any other mix makes
                    // PointDTBMHK null.
                    if (score.PointDDGCK != null && score.PointDDGGK != null && (score.PointDDGTXOne != null || score.PointDDGTXTwo != null || score.PointDDGTXThree != null || score.PointDDGTXFour != null || score.PointDDGTXFive != null))
                    {
                        // countTX is how many of the five regular points are present; totalDDGTX
                        // is their sum, each counted once.
                        int countTX = 0;
                        var listDDGTX = new List<decimal>();
                        decimal totalDDGTX = 0;
                        if (score.PointDDGTXOne != null)
                        {
                            countTX = countTX + 1;
                            listDDGTX.Add((decimal)score.PointDDGTXOne);
                            totalDDGTX = totalDDGTX + (decimal)score.PointDDGTXOne;
                        }
                        if (score.PointDDGTXTwo != null)
                        {
                            countTX = countTX + 1;
                            listDDGTX.Add((decimal)score.PointDDGTXTwo);
                            totalDDGTX = totalDDGTX + (decimal)score.PointDDGTXTwo;
                        }
                        if (score.PointDDGTXThree != null)
                        {
                            countTX = countTX + 1;
                            listDDGTX.Add((decimal)score.PointDDGTXThree);
                            totalDDGTX = totalDDGTX + (decimal)score.PointDDGTXThree;
                        }
                        if (score.PointDDGTXFour != null)
                        {
                            countTX = countTX + 1;
                            listDDGTX.Add((decimal)score.PointDDGTXFour);
                            totalDDGTX = totalDDGTX + (decimal)score.PointDDGTXFour;
                        }
                        if (score.PointDDGTXFive != null)
                        {
                            countTX = countTX + 1;
                            listDDGTX.Add((decimal)score.PointDDGTXFive);
                            totalDDGTX = totalDDGTX + (decimal)score.PointDDGTXFive;
                        }

                        var totalX = totalDDGTX;
                        var totalY = integer;
                        var totalZGK = score.PointDDGGK;
                        // First part of the weighted sum: all regular points plus twice the
                        // mid-term point.
                        var totalDiemGiuaKy = totalX + (totalY * totalZGK);

                        var totalK = denominator;
                        var totalMGC = score.PointDDGCK;
                        // Final point weighted three times.
                        var totalDiemCuoiKy = totalK * totalMGC;

                        // Weighted sum of all points, e.g. regular 8 and 7, mid-term 6, final 9
                        // give 15 + 12 + 27 = 54.
                        var totalM = totalDiemGiuaKy + totalDiemCuoiKy;
                        // Divisor is the number of weights: one per regular point, plus 2 for
                        // mid-term and 3 for final; with two regular points that is 2 + 5 = 7.
                        decimal totalX2 = countTX + 5;
                        // Continuing the example, 54 / 7 = 7.714… rounds to 7.71; the value goes
                        // through double and Math.Round, whose default rounding sends a midpoint
                        // to the even digit.
                        score.PointDTBMHK = (decimal)Math.Round((double)(totalM / totalX2), 2);
                    }
                    else
                    {
                        // Clearing any required point also clears a previously computed average.
                        score.PointDTBMHK = null;
                    }

                    // The editing user and the current server time are recorded before saving.
                    score.UpdateBy = User.Identity.Name;
                    score.UpdateDate = DateTime.Now;

                    // The term row is saved before any CN work, so a later CN failure leaves this
                    // change stored even though the JSON reports failure.
                    var resultModel = _scoreService.Update(score);
                    if (resultModel.Status == true)
                    {
                        // The cache entry with this ID is removed and the fresh mapping appended,
                        // so the edited row moves to the end of the cached list; an empty or null
                        // cache is left untouched.
                        if (SessionHelper.ScoreGlobal != null && SessionHelper.ScoreGlobal.Count() > 0)
                        {
                            var listModel = SessionHelper.ScoreGlobal.Where(x => x.ID != score.ID).ToList();
                            var newModel = _mapper.Map<Score, ScoreViewModel>(score);
                            listModel.Add(newModel);
                            SessionHelper.ScoreGlobal = listModel;
                        }
                        // Only HK1 and HK2 edits cascade to the year row; editing a CN row
                        // directly stops after the save.
                        if(score.Type == TypeScore.HK1)
                        {
                            // The year row is refreshed only when both term averages exist; with
                            // HK1 set but HK2's average missing or no HK2 row, the CN row is left
                            // as it was.
                            if (score.PointDTBMHK != null)
                            {
                                var scoreHK2 = _scoreService.GetByScholasticAndGradeCourseStudentType(score.ScholasticId, score.GradeId, score.CourseId, score.StudentId, TypeScore.HK2);
                                if(scoreHK2 != null && scoreHK2.PointDTBMHK != null)
                                {
                                    // Year average = (HK1 + 2 × HK2) / 3 with no rounding, e.g.
                                    // HK1 6.5 and HK2 8 give (6.5 + 16) / 3 = 7.5.
                                    var totalX = score.PointDTBMHK + (integer * scoreHK2.PointDTBMHK);
                                    decimal totalN = denominator;
                                    var totalM = totalX / totalN;
                                    var scoreCN = _scoreService.GetByScholasticAndGradeCourseStudentType(score.ScholasticId, score.GradeId, score.CourseId, score.StudentId, TypeScore.CN);
                                    if (scoreCN != null)
                                    {
                                        // In a CN row, PointDDGGK holds the HK1 average and
                                        // PointDDGCK the HK2 average, reusing the term fields for
                                        // the two inputs of the year average.
                                        scoreCN.PointDDGGK = score.PointDTBMHK;
                                        scoreCN.PointDDGCK = scoreHK2.PointDTBMHK;
                                        scoreCN.PointDTBMHK = totalM;
                                        scoreCN.UpdateBy = User.Identity.Name;
                                        scoreCN.UpdateDate = DateTime.Now;
                                        var resultModelCN = _scoreService.Update(scoreCN);
                                        if(resultModelCN.Status != true)
                                        {
                                            // The term row is already saved; this message reports
                                            // only that the year row could not be written.
                                            return Json(new { Result = -1, Message = "Cập nhật điểm cả năm không thành công" }, JsonRequestBehavior.AllowGet);
                                        }
                                    }
                                    else
                                    {
                                        // With no CN row yet, one is created here, copying the
                                        // student snapshot from the HK1 row.
                                        var updateScore = new Score()
                                        {
                                            ScholasticId = score.ScholasticId,
                                            GradeId = score.GradeId,
                                            CourseId = score.CourseId,
                                            StudentId = score.StudentId,
                                            Code = score.Code,
                                            FullName = score.FullName,
                                            BirthDay = score.BirthDay,
                                            Type = TypeScore.CN,
                                            PointDDGGK = score.PointDTBMHK,
                                            PointDDGCK = scoreHK2.PointDTBMHK,
                                            PointDTBMHK = totalM,
                                            CreateBy = User.Identity.Name,
                                            ActiveBy = User.Identity.Name
                                        };
                                        var resultModelCN = _scoreService.Add(updateScore);
                                        if (resultModelCN.Status != true)
                                        {
                                            return Json(new { Result = -1, Message = "Cập nhật điểm cả năm không thành công" }, JsonRequestBehavior.AllowGet);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // HK1 average cleared: an existing CN row has its inputs and
                                // average nulled so no stale year figure remains; no CN row is
                                // created in this case.
                                var scoreCN = _scoreService.GetByScholasticAndGradeCourseStudentType(score.ScholasticId, score.GradeId, score.CourseId, score.StudentId, TypeScore.CN);
                                if (scoreCN != null)
                                {
                                    scoreCN.PointDDGGK = null;
                                    scoreCN.PointDDGCK = null;
                                    scoreCN.PointDTBMHK = null;
                                    scoreCN.UpdateBy = User.Identity.Name;
                                    scoreCN.UpdateDate = DateTime.Now;
                                    var resultModelCN = _scoreService.Update(scoreCN);
                                    if (resultModelCN.Status != true)
                                    {
                                        return Json(new { Result = -1, Message = "Cập nhật điểm cả năm không thành công" }, JsonRequestBehavior.AllowGet);
                                    }
                                }
                            }
                        }
                        else if(score.Type == TypeScore.HK2)
                        {
                            if(score.PointDTBMHK != null)
                            {
                                var scoreHK1 = _scoreService.GetByScholasticAndGradeCourseStudentType(score.ScholasticId, score.GradeId, score.CourseId, score.StudentId, TypeScore.HK1);
                                if (scoreHK1 != null && scoreHK1.PointDTBMHK != null)
                                {
                                    // Same formula, here HK2 is the edited row, e.g. HK1 7 and HK2
                                    // 5.5 give (7 + 11) / 3 = 6.
                                    var totalX = scoreHK1.PointDTBMHK + (integer * score.PointDTBMHK);
                                    decimal totalN = denominator;
                                    var totalM = totalX / totalN;
                                    var scoreCN = _scoreService.GetByScholasticAndGradeCourseStudentType(score.ScholasticId, score.GradeId, score.CourseId, score.StudentId, TypeScore.CN);
                                    if (scoreCN != null)
                                    {
                                        // HK1 average into PointDDGGK and HK2 average into
                                        // PointDDGCK, the same layout the HK1 branch writes.
                                        scoreCN.PointDDGGK = scoreHK1.PointDTBMHK;
                                        scoreCN.PointDDGCK = score.PointDTBMHK;
                                        scoreCN.PointDTBMHK = totalM;
                                        scoreCN.UpdateBy = User.Identity.Name;
                                        scoreCN.UpdateDate = DateTime.Now;
                                        var resultModelCN = _scoreService.Update(scoreCN);
                                        if (resultModelCN.Status != true)
                                        {
                                            return Json(new { Result = -1, Message = "Cập nhật điểm cả năm không thành công" }, JsonRequestBehavior.AllowGet);
                                        }
                                    }
                                    else
                                    {
                                        // No CN row yet: one is created from the HK2 row's student
                                        // fields and both term averages.
                                        var updateScore = new Score()
                                        {
                                            ScholasticId = score.ScholasticId,
                                            GradeId = score.GradeId,
                                            CourseId = score.CourseId,
                                            StudentId = score.StudentId,
                                            Code = score.Code,
                                            FullName = score.FullName,
                                            BirthDay = score.BirthDay,
                                            Type = TypeScore.CN,
                                            PointDDGGK = scoreHK1.PointDTBMHK,
                                            PointDDGCK = score.PointDTBMHK,
                                            PointDTBMHK = totalM,
                                            CreateBy = User.Identity.Name,
                                            ActiveBy = User.Identity.Name
                                        };
                                        var resultModelCN = _scoreService.Add(updateScore);
                                        if (resultModelCN.Status != true)
                                        {
                                            return Json(new { Result = -1, Message = "Cập nhật điểm cả năm không thành công" }, JsonRequestBehavior.AllowGet);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // HK2 average cleared: the year row's inputs and average are
                                // nulled if the row exists.
                                var scoreCN = _scoreService.GetByScholasticAndGradeCourseStudentType(score.ScholasticId, score.GradeId, score.CourseId, score.StudentId, TypeScore.CN);
                                if (scoreCN != null)
                                {
                                    scoreCN.PointDDGGK = null;
                                    scoreCN.PointDDGCK = null;
                                    scoreCN.PointDTBMHK = null;
                                    scoreCN.UpdateBy = User.Identity.Name;
                                    scoreCN.UpdateDate = DateTime.Now;
                                    var resultModelCN = _scoreService.Update(scoreCN);
                                    if (resultModelCN.Status != true)
                                    {
                                        return Json(new { Result = -1, Message = "Cập nhật điểm cả năm không thành công" }, JsonRequestBehavior.AllowGet);
                                    }
                                }
                            }
                        }
                        // The client gets the new average to display; when it is null,
                        // UpdatePointResult is false and PointDTBMHK is sent as 0.
                        if(score.PointDTBMHK != null)
                        {
                            return Json(new { Result = 0, Message = "Thao tác thành công", UpdatePointResult = true, PointDTBMHK = score.PointDTBMHK }, JsonRequestBehavior.AllowGet);
                        }
                        else
                        {
                            return Json(new { Result = 0, Message = "Thao tác thành công", UpdatePointResult = false, PointDTBMHK = 0 }, JsonRequestBehavior.AllowGet);
                        }
                    }
                    else
                    {
                        // Update of the edited row itself failed; no CN work was attempted.
                        return Json(new { Result = -1, Message = "Cập nhật điểm thi không thành công" }, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    // Also returned when the row exists but its course is not among the session's
                    // courses.
                    return Json(new { Result = -1, Message = "Không tồn tại dữ liệu điểm thi này" }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a null session Information, comes back as JSON carrying
                // the exception message.
                return Json(new { Result = -1, Message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Prepares a print: loads the rows to print into the session cache and builds the report
        /// header, then answers JSON; the PDF itself comes from a later ExportPDF or ExportPDFCN
        /// call.
        /// </summary>
        [Authorize]
        public ActionResult PrinterScore(int scholastic, int grade, int course, int type)
        {
            try
            {
                // The client sends type one below the TypeScore value stored on the rows, hence
                // type + 1; course comes from the parameter here, not from the cookie.
                var listScore = _scoreService.GetAllByScholasticAndGradeCourseType(scholastic, grade, course, type + 1);
                if (listScore.Count() > 0)
                {
                    // Replaces the session cache with exactly the rows to print, so the export
                    // prints this list and not one left by an earlier search.
                    SessionHelper.ScoreGlobal = _mapper.Map<IEnumerable<Score>, IEnumerable<ScoreViewModel>>(listScore).ToList();
                    var firstItem = listScore.FirstOrDefault();
                    // The school comes from the first grade group in the session's Information; an
                    // empty GradeGroups list throws and ends in the catch.
                    var gradeGroupModel = _gradeGroupService.GetById(SessionHelper.Information.GradeGroups[0].ID);
                    if (gradeGroupModel != null)
                    {
                        // Course and grade names are read from the first score row, which is fine
                        // because every row came from the same scholastic, grade and course query.
                        SessionHelper.TitleScore = new TitleScore()
                        {
                            ManageBy = gradeGroupModel.School.ManageBy,
                            School = gradeGroupModel.School.Name,
                            Course = firstItem.Course.Name,
                            Grade = firstItem.Grade.Name
                        };
                        // Success only means the session is primed; the client is expected to
                        // request an export next.
                        return Json(new { Result = 0, Message = "Thao tác thành công" }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        // Without a grade group record no header can be built and TitleScore stays
                        // as it was.
                        return Json(new { Result = -1, Message = "Chưa tồn tại dữ liệu trường" }, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    // No rows of this type for the selection; the cache and header are left
                    // untouched.
                    return Json(new { Result = -1, Message = "Chưa tồn tại dữ liệu điểm thi" }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                return Json(new { Result = -1, Message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }
        
        [Authorize]
        public ActionResult ExportPDF()
        {
            try
            {
                // Both the cached rows and the header must exist, which in practice means
                // PrinterScore ran earlier in this session.
                if(SessionHelper.ScoreGlobal != null && SessionHelper.ScoreGlobal.Count() > 0 && SessionHelper.TitleScore != null)
                {
                    // Builds the term report from the cached rows plus the four header strings
                    // stored by PrinterScore.
                    rpt = new rptScoreHK(SessionHelper.ScoreGlobal, SessionHelper.TitleScore.ManageBy, SessionHelper.TitleScore.School, SessionHelper.TitleScore.Course, SessionHelper.TitleScore.Grade);
                    using (MemoryStream output = new MemoryStream())
                    {
                        // Asks the PDF viewer to open its print dialog when the file is opened.
                        PdfExportOptions opts = new PdfExportOptions() { ShowPrintDialogOnOpen = true };
                        rpt.ExportToPdf(output, opts);
                        // The whole PDF is buffered in memory before being sent.
                        byte[] pdfBytes = output.ToArray();
                        // Sent inline under a file name made from the current time in
                        // yyyyMMddHHmmss form plus ".pdf".
                        return ExportDocument(pdfBytes, "pdf", DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf", true);
                    }
                }
                // Returned as JSON rather than a file when the session has nothing to print.
                return Json(new { Result = -1, Message = "Chưa tồn tại dữ liệu điểm thi" }, JsonRequestBehavior.AllowGet);
            }
            catch(Exception ex)
            {
                // Export or report errors come back as JSON with the exception message.
                return Json(new { Result = -1, Message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Same as ExportPDF but builds the year-total report from the cached CN rows.
        /// </summary>
        [Authorize]
        public ActionResult ExportPDFCN()
        {
            try
            {
                // Needs the same session state as ExportPDF, set by PrinterScore.
                if (SessionHelper.ScoreGlobal != null && SessionHelper.ScoreGlobal.Count() > 0 && SessionHelper.TitleScore != null)
                {
                    // rptScoreCN takes the same inputs as rptScoreHK: cached rows and header
                    // strings.
                    rptCN = new rptScoreCN(SessionHelper.ScoreGlobal, SessionHelper.TitleScore.ManageBy, SessionHelper.TitleScore.School, SessionHelper.TitleScore.Course, SessionHelper.TitleScore.Grade);
                    using (MemoryStream output = new MemoryStream())
                    {
                        PdfExportOptions opts = new PdfExportOptions() { ShowPrintDialogOnOpen = true };
                        rptCN.ExportToPdf(output, opts);
                        byte[] pdfBytes = output.ToArray();
                        // Sent inline with the same timestamped PDF file name as the term export.
                        return ExportDocument(pdfBytes, "pdf", DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf", true);
                    }
                }
                return Json(new { Result = -1, Message = "Chưa tồn tại dữ liệu điểm thi" }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // Errors come back as JSON with the exception message.
                return Json(new { Result = -1, Message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Wraps document bytes in a FileResult, choosing the content type from the format string
        /// and the Content-Disposition from isInline.
        /// </summary>
        [Authorize]
        private FileResult ExportDocument(byte[] document, string format, string fileName, bool isInline)
        {
            string contentType;
            // inline asks the browser to show the file in place; attachment asks it to download.
            string disposition = isInline ? "inline" : "attachment";
            // Lower-cased first, so "PDF" and "pdf" are treated alike.
            switch (format.ToLower())
            {
                case "docx":
                    contentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                    break;
                case "xls":
                    contentType = "application/vnd.ms-excel";
                    break;
                case "xlsx":
                    contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                    break;
                case "mht":
                    contentType = "message/rfc822";
                    break;
                case "html":
                    contentType = "text/html";
                    break;
                case "txt":
                // Both txt and csv are sent as text/plain.
                case "csv":
                    contentType = "text/plain";
                    break;
                case "png":
                    contentType = "image/png";
                    break;
                // Formats with no case of their own get "application/" plus the format; the PDF
                // exports pass "pdf" and so get application/pdf.
                default:
                    contentType = string.Format("application/{0}", format);
                    break;
            }
            // Header written straight onto the response; the file name is not quoted, which the
            // exports' digit-only names do not need.
            Response.AddHeader("Content-Disposition", string.Format("{0}; filename={1}", disposition, fileName));
            // The bytes are returned with the chosen content type; the disposition comes from the
            // header set above.
            return File(document, contentType);
        }

        [Authorize]
        private void WriteDocumentToResponse(byte[] documentData, string format, bool isInline, string fileName)
        {
            var disposition = isInline ? "inline" : "attachment";
            string contentType;
            switch (format.ToLower())
            {
                case "xls":
                case "mht":
                case "txt":
                case "csv":
                case "png":
                case "xlsx":
                case "html":
                    break;

                default:
                    contentType = string.Format("application/{0}", format);
                    break;
            }
            // Writes the bytes straight into the current response and ends it, instead of
            // returning an ActionResult like ExportDocument.
            Response.Clear();
            Response.ContentType = "application/pdf";
            Response.AddHeader("Content-Disposition", string.Format("{0}; filename={1}", disposition, fileName));
            Response.BinaryWrite(documentData);
            Response.End();
        }

        [Authorize]
        public ActionResult ReTurnDefault()
        {
            // Returns the default score partial with no model and no database or session access.
            return PartialView("ContentScoreDefaultPartital");
        }
    }
}
