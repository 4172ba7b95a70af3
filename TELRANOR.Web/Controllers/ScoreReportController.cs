/*
 * Serves the score report page and the fragments behind its filters and charts. Index fills
 * ViewBag with the active scholastic records and the grades of the first one. LoadGradeDataFilter
 * and LoadCourseByGrade re-render the grade and course comboboxes when a filter changes. The three
 * pie actions count average scores in five bands for TypeScore.HK1, HK2 or CN. Those actions take
 * the course from the Course cookie rather than from a parameter, so that cookie must be set
 * before they are called. Failures come back as partial views or short HTML snippets rather than
 * error pages.
 */
using AutoMapper;
using TELRANOR.Model.Models;
using TELRANOR.Service;
using TELRANOR.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace TELRANOR.Web.Controllers
{
    public class ScoreReportController : Controller
    {
        private IScholasticService _scholasticService;
        private IStudentGradeService _studentGradeService;
        private IGradeService _gradeService;
        private IStudentService _studentService;
        private ICourseService _courseService;
        private IScoreService _scoreService;
        private IGradeGroupService _gradeGroupService;
        private readonly IMapper _mapper;
        /// <summary>
        /// Takes every collaborator through the constructor and stores it unchanged; no action
        /// creates a service itself.
        /// </summary>
        public ScoreReportController(IGradeService gradeService, IScholasticService scholasticService,
            IStudentService studentService, ICourseService courseService, IScoreService scoreService,
            IStudentGradeService studentGradeService, IGradeGroupService gradeGroupService,
            IMapper mapper)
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
        [Session]
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "ScoreReport";
            // Only active scholastic records feed the filter, and the list is materialised into
            // ViewBag for the dropdown.
            var listScholastic = _scholasticService.GetAllByActive(true);
            ViewBag.ScholasticScoreReportFilterData = listScholastic.ToList();
            // With no active record, the preselected ID and the grade list are never set in
            // ViewBag.
            if (listScholastic.Count() > 0)
            {
                // The first active record becomes the preselected value. Its grades are loaded
                // now, so the grade filter is filled on first render without a separate request.
                ViewBag.ScholasticScoreReportFilterDataID = listScholastic.FirstOrDefault().ID;
                var listGrade = _gradeService.GetAllByScholastic(listScholastic.FirstOrDefault().ID);
                // Grades are sorted by Number, the same ordering LoadGradeDataFilter uses, so the
                // list looks identical after a filter change.
                ViewBag.GradeScoreReportFilterData = listGrade.OrderBy(x => x.Number).ToList();
            }
            return View();
        }
        [Authorize]
        public ActionResult LoadGradeDataFilter(int id)
        {
            try
            {
                // Called when the scholastic filter changes; id is the chosen scholastic ID.
                var listGrade = _gradeService.GetAllByScholastic(id);
                ViewBag.GradeScoreReportFilterData = listGrade.OrderBy(x => x.Number).ToList();
                return PartialView("ComboboxGradeScoreReportPartital");
            }
            catch (Exception ex)
            {
                // On any failure the same partial is returned without a grade list, so the client
                // still receives a combobox fragment instead of an error.
                return PartialView("ComboboxGradeScoreReportPartital");
            }
        }
        [Authorize]
        public ActionResult LoadCourseByGrade(int grade)
        {
            try
            {
                //Lấy thông tin khối và lấy nhóm khối
                var GradeModel = _gradeService.GetById(grade);
                // Courses are picked by the grade's group rather than by the grade itself, so
                // grades sharing a GradeGroupId get the same course list.
                ViewBag.CourseScoreReportFilterData = _courseService.GetListCourseByGradeGroups(GradeModel.GradeGroupId).ToList();
                return PartialView("ComboboxCourseScoreReportPartital");
            }
            catch (Exception ex)
            {
                // Any exception, including one from the grade lookup, yields the combobox partial
                // with no course list set.
                return PartialView("ComboboxCourseScoreReportPartital");
            }
        }
        /// <summary>
        /// Builds the five-band distribution of PointDTBMHK for TypeScore.HK1 within the given
        /// scholastic and grade, for the course whose ID is in the Course cookie.
        /// </summary>
        [Authorize]
        public ActionResult LoadPieScoreHKIReport(int scholastic, int grade)
        {
            try
            {
                List<DataReport> Data = new List<DataReport>();
                // A missing or non-numeric Course cookie throws here, and the catch below turns
                // that into an error snippet.
                List<Score> listScore = _scoreService.GetAllByScholasticAndGradeCourseType(scholastic, grade, int.Parse(HttpContext.Request.Cookies["Course"].Value), TypeScore.HK1).ToList();
                // Checks run in order: no scores at all, then any score still without PointDTBMHK,
                // and only then the banding.
                if (listScore.Count() > 0)
                {
                    // Counts must match exactly, so one missing average among many blocks the
                    // whole chart. This also means each score lands in exactly one band below.
                    if (listScore.Where(x => x.PointDTBMHK != null).ToList().Count() == listScore.Count())
                    {
                        // Each band includes its lower bound: under 3.5, 3.5 up to 5, 5 up to 6.5,
                        // 6.5 up to 8, and 8 or more. For example, 5.0 falls in the third band and
                        // 7.99 in the fourth, and the five counts add up to listScore.Count.
                        List<Score> listscore01 = listScore.Where(x => x.PointDTBMHK < 3.5m).ToList();
                        DataReport Datascore01 = new DataReport
                        {
                            Name = "Điểm dưới 3.5",
                            Number = listscore01.Count()
                        };
                        Data.Add(Datascore01);
                        List<Score> listscore02 = listScore.Where(x => x.PointDTBMHK >= 3.5m && x.PointDTBMHK < 5).ToList();
                        DataReport Datascore02 = new DataReport
                        {
                            Name = "Điểm từ 3.5 đến 4.99",
                            Number = listscore02.Count()
                        };
                        Data.Add(Datascore02);
                        List<Score> listscore03 = listScore.Where(x => x.PointDTBMHK >= 5 && x.PointDTBMHK < 6.5m).ToList();
                        DataReport Datascore03 = new DataReport
                        {
                            Name = "Điểm từ 5 đến 6.49",
                            Number = listscore03.Count()
                        };
                        Data.Add(Datascore03);
                        List<Score> listscore04 = listScore.Where(x => x.PointDTBMHK >= 6.5m && x.PointDTBMHK < 8).ToList();
                        DataReport Datascore04 = new DataReport
                        {
                            Name = "Điểm từ 6.5 đến 7.99",
                            Number = listscore04.Count()
                        };
                        Data.Add(Datascore04);
                        List<Score> listscore05 = listScore.Where(x => x.PointDTBMHK >= 8).ToList();
                        DataReport Datascore05 = new DataReport
                        {
                            Name = "Điểm từ 8 trở lên",
                            Number = listscore05.Count()
                        };
                        Data.Add(Datascore05);
                        if (Data.Count() > 0)
                        {
                            // The partial receives only the counts, in the band order built above.
                            var viewModel = new ObjectReportViewModel();
                            viewModel.Data = Data;
                            return PartialView("PieScoreHKIPartital", viewModel);
                        }
                        return Content("<i>Không có dữ liệu</i>");
                    }
                    // Reached when at least one score has no PointDTBMHK yet.
                    return Content("<i>Chưa hoàn thành nhập điểm cho các học sinh</i>");
                }
                // Reached when the service returns no scores for this scholastic, grade, course
                // and type.
                return Content("<i>Chưa có dữ liệu điểm thi</i>");
            }
            catch (Exception ex)
            {
                // The exception message is placed inside the italic snippet, so the client shows
                // it where the chart would go.
                return Content("<i>Đã có lỗi xảy ra: " + ex.Message + "</i>");
            }
        }
        /// <summary>
        /// Same flow and bands as LoadPieScoreHKIReport, but for TypeScore.HK2 and rendered with
        /// PieScoreHKIIPartital.
        /// </summary>
        [Authorize]
        public ActionResult LoadPieScoreHKIIReport(int scholastic, int grade)
        {
            try
            {
                List<DataReport> Data = new List<DataReport>();
                // The course again comes from the cookie, so the HK2 chart follows the same course
                // selection as the HK1 one.
                List<Score> listScore = _scoreService.GetAllByScholasticAndGradeCourseType(scholastic, grade, int.Parse(HttpContext.Request.Cookies["Course"].Value), TypeScore.HK2).ToList();
                if (listScore.Count() > 0)
                {
                    // Same all-or-nothing completeness rule as for HK1.
                    if (listScore.Where(x => x.PointDTBMHK != null).ToList().Count() == listScore.Count())
                    {
                        // Band edges match the HK1 action; a change to one must be copied to the
                        // others to keep the three charts comparable.
                        List<Score> listscore01 = listScore.Where(x => x.PointDTBMHK < 3.5m).ToList();
                        DataReport Datascore01 = new DataReport
                        {
                            Name = "Điểm dưới 3.5",
                            Number = listscore01.Count()
                        };
                        Data.Add(Datascore01);
                        List<Score> listscore02 = listScore.Where(x => x.PointDTBMHK >= 3.5m && x.PointDTBMHK < 5).ToList();
                        DataReport Datascore02 = new DataReport
                        {
                            Name = "Điểm từ 3.5 đến 4.99",
                            Number = listscore02.Count()
                        };
                        Data.Add(Datascore02);
                        List<Score> listscore03 = listScore.Where(x => x.PointDTBMHK >= 5 && x.PointDTBMHK < 6.5m).ToList();
                        DataReport Datascore03 = new DataReport
                        {
                            Name = "Điểm từ 5 đến 6.49",
                            Number = listscore03.Count()
                        };
                        Data.Add(Datascore03);
                        List<Score> listscore04 = listScore.Where(x => x.PointDTBMHK >= 6.5m && x.PointDTBMHK < 8).ToList();
                        DataReport Datascore04 = new DataReport
                        {
                            Name = "Điểm từ 6.5 đến 7.99",
                            Number = listscore04.Count()
                        };
                        Data.Add(Datascore04);
                        List<Score> listscore05 = listScore.Where(x => x.PointDTBMHK >= 8).ToList();
                        DataReport Datascore05 = new DataReport
                        {
                            Name = "Điểm từ 8 trở lên",
                            Number = listscore05.Count()
                        };
                        Data.Add(Datascore05);
                        if (Data.Count() > 0)
                        {
                            var viewModel = new ObjectReportViewModel();
                            viewModel.Data = Data;
                            // Only the partial name differs from the HK1 action, so each chart can
                            // be laid out on its own.
                            return PartialView("PieScoreHKIIPartital", viewModel);
                        }
                        return Content("<i>Không có dữ liệu</i>");
                    }
                    // Shown while any HK2 score still lacks its average.
                    return Content("<i>Chưa hoàn thành nhập điểm cho các học sinh</i>");
                }
                return Content("<i>Chưa có dữ liệu điểm thi</i>");
            }
            catch (Exception ex)
            {
                // Errors, including a bad Course cookie, are reported inline as in the HK1 action.
                return Content("<i>Đã có lỗi xảy ra: " + ex.Message + "</i>");
            }
        }
        /// <summary>
        /// Same flow again for TypeScore.CN, rendered with PieScoreCNPartital; it also reads
        /// PointDTBMHK, not a separate field.
        /// </summary>
        [Authorize]
        public ActionResult LoadPieScoreCNReport(int scholastic, int grade)
        {
            try
            {
                List<DataReport> Data = new List<DataReport>();
                // The same cookie requirement applies, and a missing cookie ends in the catch
                // below.
                List<Score> listScore = _scoreService.GetAllByScholasticAndGradeCourseType(scholastic, grade, int.Parse(HttpContext.Request.Cookies["Course"].Value), TypeScore.CN).ToList();
                if (listScore.Count() > 0)
                {
                    // A CN row without an average stops the chart, just as for the two other
                    // types.
                    if (listScore.Where(x => x.PointDTBMHK != null).ToList().Count() == listScore.Count())
                    {
                        // Example: averages 3.4, 3.5, 6.5 and 9 give band counts 1, 1, 0, 1 and 1.
                        List<Score> listscore01 = listScore.Where(x => x.PointDTBMHK < 3.5m).ToList();
                        DataReport Datascore01 = new DataReport
                        {
                            Name = "Điểm dưới 3.5",
                            Number = listscore01.Count()
                        };
                        Data.Add(Datascore01);
                        List<Score> listscore02 = listScore.Where(x => x.PointDTBMHK >= 3.5m && x.PointDTBMHK < 5).ToList();
                        DataReport Datascore02 = new DataReport
                        {
                            Name = "Điểm từ 3.5 đến 4.99",
                            Number = listscore02.Count()
                        };
                        Data.Add(Datascore02);
                        List<Score> listscore03 = listScore.Where(x => x.PointDTBMHK >= 5 && x.PointDTBMHK < 6.5m).ToList();
                        DataReport Datascore03 = new DataReport
                        {
                            Name = "Điểm từ 5 đến 6.49",
                            Number = listscore03.Count()
                        };
                        Data.Add(Datascore03);
                        List<Score> listscore04 = listScore.Where(x => x.PointDTBMHK >= 6.5m && x.PointDTBMHK < 8).ToList();
                        DataReport Datascore04 = new DataReport
                        {
                            Name = "Điểm từ 6.5 đến 7.99",
                            Number = listscore04.Count()
                        };
                        Data.Add(Datascore04);
                        List<Score> listscore05 = listScore.Where(x => x.PointDTBMHK >= 8).ToList();
                        DataReport Datascore05 = new DataReport
                        {
                            Name = "Điểm từ 8 trở lên",
                            Number = listscore05.Count()
                        };
                        Data.Add(Datascore05);
                        if (Data.Count() > 0)
                        {
                            var viewModel = new ObjectReportViewModel();
                            viewModel.Data = Data;
                            // Same view model shape as the other two pies, with five entries in
                            // fixed order.
                            return PartialView("PieScoreCNPartital", viewModel);
                        }
                        return Content("<i>Không có dữ liệu</i>");
                    }
                    // Reached when some CN scores are still unset.
                    return Content("<i>Chưa hoàn thành nhập điểm cho các học sinh</i>");
                }
                // Reached when no CN scores exist for this selection.
                return Content("<i>Chưa có dữ liệu điểm thi</i>");
            }
            catch (Exception ex)
            {
                // The message is returned as content, not as an HTTP error status.
                return Content("<i>Đã có lỗi xảy ra: " + ex.Message + "</i>");
            }
        }
    }
}
