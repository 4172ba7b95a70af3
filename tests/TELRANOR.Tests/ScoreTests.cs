/*
 * These tests cover entering marks through ScoreController, printing them to PDF, and
 * ScoreReportController's five-band report. SchoolData seeds the school and two students. The
 * constructor also sets SessionHelper.Information to a profile with grade group 1 and course
 * "Toán". Controller<T> adds a Course cookie to each request. Score rows are created by the load
 * actions. Marks posted through UpdateScore then drive the term averages, the year row, the
 * printed sheets and the report, and the tests check each against the database or the returned
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using TELRANOR.Model.Models;
using TELRANOR.Web;
using TELRANOR.Web.Controllers;
using TELRANOR.Web.Models;
using UglyToad.PdfPig;
using Xunit;

namespace TELRANOR.Tests
{
    public class ScoreTests : IDisposable
    {
        private readonly TestApp app = new TestApp();

        public ScoreTests()
        {
            SchoolData.Seed(app);
            SchoolData.AddStudent(app, "HS001", "Nguyễn Văn An", "05/03/2010");
            SchoolData.AddStudent(app, "HS002", "Trần Thị Bình", "07/08/2010");
            // Information is assigned through the type, so it is shared state that each test's
            // constructor sets afresh. The score actions are expected to read the user's courses
            // from it.
            SessionHelper.Information = new EmployeeGlobal
            {
                GradeGroups = new List<GradeGroupViewModel> { new GradeGroupViewModel { ID = 1 } },
                Courses = new List<CourseViewModel> { new CourseViewModel { ID = 1, Name = "Toán", GradeGroupId = 1 } }
            };
        }

        public void Dispose()
        {
            app.Dispose();
        }

        private T Controller<T>() where T : Controller
        {
            var controller = SchoolData.Controller<T>(app);
            // The Course cookie is put on the request after the controller is built and names
            // course 1.
            app.Context.Request.Cookies.Set(new HttpCookie("Course", "1"));
            return controller;
        }

        private static List<ScoreViewModel> Rows(ActionResult result)
        {
            return (List<ScoreViewModel>)((PartialViewResult)result).Model;
        }

        private decimal? Mark(int scoreId, string name, decimal point)
        {
            // The mark is posted for one column of a score row.
            var json = TestApp.Json(Controller<ScoreController>().UpdateScore(scoreId, name, point));
            Assert.Equal(0, (int)json["Result"]);
            // The term average is returned only when the reply says it was recomputed. Otherwise
            // the result is null, as when too few marks are present.
            return (bool)json["UpdatePointResult"] ? (decimal?)json["PointDTBMHK"] : null;
        }

        private Score Row(int student, int type)
        {
            // It returns the student's score row of the given type, or null if none has been
            // created yet.
            using (var db = app.Db()) return db.Scores.SingleOrDefault(x => x.StudentId == student && x.Type == type);
        }

        [Fact]
        public void Opening_a_term_creates_the_missing_rows_once_and_search_filters_them()
        {
            var page = SchoolData.Controller<ScoreController>(app);
            app.Context.Request.Cookies.Remove("Course");                 // no course given at sign-in
            Assert.IsType<ViewResult>(page.Index());

            Assert.Equal("Toán", ((List<CourseViewModel>)((PartialViewResult)Controller<ScoreController>().LoadCourseByGrade(1)).ViewBag.CourseScoreFilterData).Single().Name);

            // Loading term 1 creates a row for each student.
            var rows = Rows(Controller<ScoreController>().LoadDataScoreHKI(1, 1));
            Assert.Equal(new[] { "HS001", "HS002" }, rows.Select(x => x.Code));
            // Loading again does not add rows. After all three loads there are 2 students × 3 row
            // types = 6 rows.
            Assert.Equal(2, Rows(Controller<ScoreController>().LoadDataScoreHKI(1, 1)).Count);
            Assert.Equal(2, Rows(Controller<ScoreController>().LoadDataScoreHKII(1, 1)).Count);
            Assert.Equal(2, Rows(Controller<ScoreController>().LoadDataScoreCN(1, 1)).Count);
            using (var db = app.Db()) Assert.Equal(6, db.Scores.Count());

            // Search trims the text and ignores case. It matches the name or the code, and names
            // come back in upper case.
            Assert.Equal("TRẦN THỊ BÌNH", Rows(Controller<ScoreController>().SearchDataScoreCN(" bình ", 1, 1)).Single().FullName);
            Assert.Equal("HS001", Rows(Controller<ScoreController>().SearchDataScoreCN("hs001", 1, 1)).Single().Code);
            // An unknown score ID gets this message.
            Assert.Equal("Không tồn tại dữ liệu điểm thi này", (string)TestApp.Json(Controller<ScoreController>().UpdateScore(99, "PointDDGGK", 5))["Message"]);

            // marks are posted, and only for a course given to the user
            Assert.True(typeof(ScoreController).GetMethod("UpdateScore").IsDefined(typeof(HttpPostAttribute), false));
            // Once the profile holds no courses, a real row is refused with the same message, and
            // the next line shows nothing was stored.
            SessionHelper.Information.Courses.Clear();
            Assert.Equal("Không tồn tại dữ liệu điểm thi này", (string)TestApp.Json(Controller<ScoreController>().UpdateScore(rows[0].ID, "PointDDGGK", 5))["Message"]);
            Assert.Null(Row(1, TypeScore.HK1).PointDDGGK);
        }

        [Fact]
        public void The_term_average_and_the_year_row_follow_the_marks()
        {
            // Index 0 is student 1, the student Row(1, …) reads below.
            var hk1 = Rows(Controller<ScoreController>().LoadDataScoreHKI(1, 1))[0].ID;
            var hk2 = Rows(Controller<ScoreController>().LoadDataScoreHKII(1, 1))[0].ID;

            // an average needs the mid-term, the end-of-term and at least one regular mark
            Assert.Null(Mark(hk1, "PointDDGGK", 6));
            Assert.Null(Mark(hk1, "PointDDGCK", 9));
            Assert.Equal(7.75m, Mark(hk1, "PointDDGTXOne", 7.5m));         // (7.5 + 2*6 + 3*9) / 6
            Assert.Equal(7.64m, Mark(hk1, "PointDDGTXTwo", 7));            // (7.5 + 7 + 12 + 27) / 7 = 7.642...
            Assert.Null(Row(1, TypeScore.CN));                             // no year row while term 2 has no average

            Mark(hk2, "PointDDGTXOne", 9);
            Mark(hk2, "PointDDGGK", 8);
            Assert.Equal(7.67m, Mark(hk2, "PointDDGCK", 7));               // (9 + 16 + 21) / 6 = 7.666...
            // Once both terms have averages, the year row holds the term-1 average in PointDDGGK
            // and the term-2 average in PointDDGCK.
            var year = Row(1, TypeScore.CN);
            Assert.Equal(7.64m, year.PointDDGGK);
            Assert.Equal(7.67m, year.PointDDGCK);
            Assert.Equal(7.66m, year.PointDTBMHK);                         // (7.64 + 2*7.67) / 3

            Assert.Null(Mark(hk2, "PointDDGCK", -1));                      // -1 clears the mark
            Assert.Null(Row(1, TypeScore.HK2).PointDDGCK);
            // The year row stays but all three of its values are cleared, since term 2 no longer
            // has an average.
            year = Row(1, TypeScore.CN);
            Assert.Null(year.PointDDGGK);
            Assert.Null(year.PointDDGCK);
            Assert.Null(year.PointDTBMHK);
        }

        [Fact]
        public void Term_and_year_sheets_print_to_a_pdf_with_the_names_and_marks()
        {
            // Only the second student gets marks. The first stays blank on the sheet but is still
            // listed by name.
            var hk1 = Rows(Controller<ScoreController>().LoadDataScoreHKI(1, 1))[1].ID;
            Mark(hk1, "PointDDGTXOne", 8);
            Mark(hk1, "PointDDGGK", 6.5m);
            Mark(hk1, "PointDDGCK", 9);

            // PrinterScore selects the term-1 sheet with its last argument 0, and ExportPDF then
            // renders it, so the calls must come in this order.
            Assert.Equal(0, (int)TestApp.Json(Controller<ScoreController>().PrinterScore(1, 1, 1, 0))["Result"]);
            var text = PdfText(Controller<ScoreController>().ExportPDF());
            Assert.Contains("Sở Giáo dục và Đào tạo Hà Nội", text);
            Assert.Contains("BẢNG ĐIỂM HỌC KỲ I - Môn: Toán - Lớp 10A1", text);
            Assert.Contains("NGUYỄN VĂN AN", text);
            Assert.Contains("TRẦN THỊ BÌNH", text);
            Assert.Contains("6.5 9 8", text);                             // GK, CK, (8 + 2*6.5 + 3*9) / 6

            // The year rows are created first so that printing with last argument 2 finds data.
            Controller<ScoreController>().LoadDataScoreCN(1, 1);
            Assert.Equal(0, (int)TestApp.Json(Controller<ScoreController>().PrinterScore(1, 1, 1, 2))["Result"]);
            Assert.Contains("BẢNG ĐIỂM CẢ NĂM", PdfText(Controller<ScoreController>().ExportPDFCN()));
            // No term-2 rows were ever loaded in this test, so printing with last argument 1 is
            // refused.
            Assert.Equal("Chưa tồn tại dữ liệu điểm thi", (string)TestApp.Json(Controller<ScoreController>().PrinterScore(1, 1, 1, 1))["Message"]);
        }

        private string PdfText(ActionResult result)
        {
            var file = (FileContentResult)result;
            Assert.Equal("application/pdf", file.ContentType);
            using (var pdf = PdfDocument.Open(file.FileContents))
                return string.Join(" ", pdf.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
        }

        [Fact]
        public void The_report_counts_the_averages_in_five_bands()
        {
            // Before any rows exist, the report is a plain message, not a chart.
            Assert.Equal("<i>Chưa có dữ liệu điểm thi</i>", ((ContentResult)Controller<ScoreReportController>().LoadPieScoreHKIReport(1, 1)).Content);
            var rows = Rows(Controller<ScoreController>().LoadDataScoreHKI(1, 1));
            // Rows that exist but hold no marks get a second message.
            Assert.Equal("<i>Chưa hoàn thành nhập điểm cho các học sinh</i>", ((ContentResult)Controller<ScoreReportController>().LoadPieScoreHKIReport(1, 1)).Content);

            foreach (var row in rows)
            {
                // Student HS001 gets 3, 5 and 5 and averages 4.67, while HS002 gets 8 throughout
                // and averages 8.
                Mark(row.ID, "PointDDGTXOne", row.Code == "HS001" ? 3 : 8);
                Mark(row.ID, "PointDDGGK", row.Code == "HS001" ? 5 : 8);
                Mark(row.ID, "PointDDGCK", row.Code == "HS001" ? 5 : 8);
            }
            var model = (ObjectReportViewModel)((PartialViewResult)Controller<ScoreReportController>().LoadPieScoreHKIReport(1, 1)).Model;
            Assert.Equal(new[] { 0, 1, 0, 0, 1 }, model.Data.Select(x => x.Number));   // (3 + 10 + 15) / 6 = 4.67 and 8
            // The fifth band is for averages of 8 and up.
            Assert.Equal("Điểm từ 8 trở lên", model.Data[4].Name);
        }
    }
}
