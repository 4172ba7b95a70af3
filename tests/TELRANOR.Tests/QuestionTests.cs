/*
 * These tests cover the question bank through QuestionController, with ExamController's library
 * loader as a second reader. They exercise listing and filtering, adding, editing, deactivating
 * and deleting questions, editing a question's answers, and importing from the Excel templates.
 * Seed writes fixed rows with raw SQL and signs in through AccountController. AddQuestion posts a
 * choice question and returns its ID. Both are public static and take the TestApp, so any test can
 * call them. Every controller call gets a new request. The import is reached by reflection on the
 * private ReadQuestionFromExcel, fed a copy of a shipped template.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using OfficeOpenXml;
using TELRANOR.Web;
using TELRANOR.Web.Controllers;
using TELRANOR.Web.Models;
using Xunit;

namespace TELRANOR.Tests
{
    public class QuestionTests : IDisposable
    {
        /// <summary>
        /// xUnit builds the class anew for each test, so each test gets its own TestApp and seed.
        /// </summary>
        private readonly TestApp app = new TestApp();

        public QuestionTests()
        {
            Seed(app);
        }

        public void Dispose()
        {
            app.Dispose();
        }

        /// <summary>A school, a course of admin's with three topics (1 is the general one), the two question types and their levels; signed in as admin.</summary>
        public static void Seed(TestApp app)
        {
            using (var db = app.Db())
            {
                // The fixed IDs are what the tests below rely on. Course 1 has topics 1 to 3. Type
                // 2 is the choice type (Choice 1) and type 1 is not. Levels 1 and 2 belong to type
                // 2, and level 3, also named "Nhận biết", belongs to type 1. The last row links
                // course 1 to a user.
                db.Database.ExecuteSqlCommand(@"
INSERT INTO GradeGroups (ID,Name,Number,SchoolId,Active) VALUES (1,'Khối 10',10,1,1);
INSERT INTO Courses (ID,Name,GradeGroupId,Active) VALUES (1,'Toán',1,1);
INSERT INTO Topics (ID,Name,CourseId,Active) VALUES (1,'Chung',1,1),(2,'Đại số',1,1),(3,'Hình học',1,1);
INSERT INTO TypeQuestions (ID,Name,Choice,DisplayOrder,Active) VALUES (1,'Tự luận',0,2,1),(2,'Trắc nghiệm',1,1,1);
INSERT INTO LevelQuestions (ID,Name,TypeId,DisplayOrder,Active) VALUES (1,'Nhận biết',2,1,1),(2,'Thông hiểu',2,2,1),(3,'Nhận biết',1,3,1);
INSERT INTO UserCourses (UserId,CourseId) VALUES ('a0000000-0000-0000-0000-000000000001',1);");
            }
            app.NewRequest("http://localhost/Account/SignIn");
            // SignIn is async, and Wait blocks until it ends so the sign-in is in place before the
            // next request. It runs after the SQL, on its own request.
            app.Controller<AccountController>().SignIn(TestApp.AdminUser, TestApp.AdminPassword).Wait();
        }

        /// <summary>Adds a choice question through the controller; answers are "content:1" for a correct one.</summary>
        public static int AddQuestion(TestApp app, string content, int topic, int level, params string[] answers)
        {
            // The answers are padded to the eight slots the action takes, then split on ':'. For
            // example "4:1" gives ["4","1"], "5" gives ["5"] and padding gives [""]. Answer text
            // therefore must not contain a colon.
            var a = answers.Concat(Enumerable.Repeat("", 8)).Select(x => x.Split(':')).ToArray();
            app.NewRequest();
            // Every question goes to course 1 and type 2 (choice). Each of the eight answers is
            // passed as a text and a correct flag.
            var json = TestApp.Json(app.Controller<QuestionController>().AddQuestion(1, topic, 2, level, 0, 1, 0, content,
                a[0][0], Choice(a[0]), a[1][0], Choice(a[1]), a[2][0], Choice(a[2]), a[3][0], Choice(a[3]),
                a[4][0], Choice(a[4]), a[5][0], Choice(a[5]), a[6][0], Choice(a[6]), a[7][0], Choice(a[7])));
            // A data value of 0 is how the action reports success.
            Assert.Equal(0, (int)json["data"]);
            // The new question is taken to be the one with the highest ID, which holds while IDs
            // grow and nothing else inserts in between.
            using (var db = app.Db()) return db.Questions.Max(x => x.ID);
        }

        private static int Choice(string[] answer)
        {
            // The flag after the colon is parsed as an int and a missing flag counts as 0. A
            // non-numeric flag makes int.Parse throw.
            return answer.Length > 1 ? int.Parse(answer[1]) : 0;
        }

        private QuestionController Controller()
        {
            // Each call starts a new request, so no two controller calls in a test share request
            // state.
            app.NewRequest();
            return app.Controller<QuestionController>();
        }

        private List<int> Grid(ActionResult result)
        {
            // The IDs are kept in the grid's own order, so the assertions also check the ordering.
            return ((IEnumerable<QuestionViewModel>)((PartialViewResult)result).Model).Select(x => x.ID).ToList();
        }

        [Fact]
        public void Index_offers_the_courses_the_choice_type_and_the_topics_of_the_chosen_course()
        {
            // The course filter is set on one controller and read by Index on another, so the
            // choice has to outlive the request that set it.
            Controller().SetCourseFilter(1);
            var result = (ViewResult)Controller().Index();

            Assert.Equal(1, (int)result.ViewBag.CourseFilterLayoutDataID);
            // Only type 2, the one seeded with Choice 1, is offered.
            Assert.Equal(new[] { 2 }, ((IEnumerable<TELRANOR.Model.Models.TypeQuestion>)result.ViewBag.TypeQuestionData).Select(x => x.ID));
            // The topic list for course 1 starts with an extra "Tất cả" entry before the three
            // seeded topics.
            Assert.Equal(new[] { "Tất cả", "Chung", "Đại số", "Hình học" }, ((List<TELRANOR.Model.Models.Topic>)result.ViewBag.TopicFilterData).Select(x => x.Name));
            Assert.Equal("ComboboxCourseAddQuestionPartital", ((PartialViewResult)Controller().ComboboxCourseAddQuestionPartital()).ViewName);
        }

        [Fact]
        public void The_bank_lists_by_course_topic_owner_and_search_and_deactivates_reactivates_and_deletes()
        {
            var q1 = AddQuestion(app, "Hai cộng hai?", 2, 1, "4:1", "5");
            var q2 = AddQuestion(app, "Tam giác đều?", 3, 1, "Có:1", "Không");
            // q2's owner is changed straight in the database so the owner filter has a question to
            // leave out.
            using (var db = app.Db()) { db.Questions.Find(q2).CreateBy = "other"; db.SaveChanges(); }

            // Here topic 0 returns both questions, topic 3 returns only q2 and a true fourth
            // argument keeps only the signed-in user's q1. The search text matches q2 only, and
            // course 0 gives a null model instead of an empty list.
            Assert.Equal(new[] { q1, q2 }, Grid(Controller().GridLibraryQuestionPartial(true, 1, 0, false, null)));
            Assert.Equal(new[] { q2 }, Grid(Controller().GridLibraryQuestionPartial(true, 1, 3, false, null)));
            Assert.Equal(new[] { q1 }, Grid(Controller().GridLibraryQuestionPartial(true, 1, 0, true, null)));
            Assert.Equal(new[] { q2 }, Grid(Controller().GridLibraryQuestionPartial(true, 1, 0, false, "giác")));
            Assert.Null(((PartialViewResult)Controller().GridLibraryQuestionPartial(true, 0, 0, false, null)).Model);

            // Deleting from the bank only clears Active, and the exam library then leaves that
            // question out.
            Controller().EditModesDeleteLibraryQuestionPartial(new QuestionViewModel { ID = q1 }, true, 1, false, 0, null);
            using (var db = app.Db()) Assert.False(db.Questions.Find(q1).Active);
            app.NewRequest();
            Assert.Equal(new[] { q2 }, Grid(app.Controller<ExamController>().LoadLibraryQuestion(1, 0, 0)));
            // ActiveDataLibraryQuestion turns Active back on, and the exam library lists q1 again.
            Controller().ActiveDataLibraryQuestion(q1, 1, true, false, 0, null);
            using (var db = app.Db()) Assert.True(db.Questions.Find(q1).Active);
            app.NewRequest();
            Assert.Equal(new[] { q1, q2 }, Grid(app.Controller<ExamController>().LoadLibraryQuestion(1, 0, 0)));

            // RemoveDataLibraryQuestion deletes the row outright, answers included, and returns
            // the refreshed grid.
            Assert.Equal(new[] { q2 }, Grid(Controller().RemoveDataLibraryQuestion(q1, 1, true, false, 0, null)));
            using (var db = app.Db()) Assert.False(db.Answers.Any(x => x.QuestionId == q1));
        }

        [Fact]
        public void A_question_is_added_with_its_answers_and_one_without_content_or_twice_is_refused()
        {
            // The content is posted with escaped HTML tags.
            var id = AddQuestion(app, "&lt;p&gt;Thủ đô?&lt;/p&gt;", 2, 1, "Hà Nội:1", "Huế");
            using (var db = app.Db())
            {
                var question = db.Questions.Find(id);
                // Name holds only the text with the markup gone, while Content keeps exactly what
                // was posted.
                Assert.Equal("Thủ đô?", question.Name);
                Assert.Equal("&lt;p&gt;Thủ đô?&lt;/p&gt;", question.Content);
                Assert.True(question.Active);
                // Answers are stored in the order given, each with its correct flag.
                Assert.Equal(new[] { true, false }, db.Answers.Where(x => x.QuestionId == id).OrderBy(x => x.ID).Select(x => x.Correct));
            }

            // Empty content is refused even with a correct answer present.
            var empty = TestApp.Json(Controller().AddQuestion(1, 2, 2, 1, 0, 1, 0, "", "a", 1, "", 0, "", 0, "", 0, "", 0, "", 0, "", 0, "", 0));
            Assert.Equal("Tạo mới chưa thành công: Nội dung câu hỏi trống", (string)empty["mess"]);
            // The plain content "Thủ đô?" matches the stored Name of the marked-up question in the
            // same topic, so the duplicate check compares text without markup.
            var twice = TestApp.Json(Controller().AddQuestion(1, 2, 2, 1, 0, 1, 0, "Thủ đô?", "a", 1, "", 0, "", 0, "", 0, "", 0, "", 0, "", 0, "", 0));
            Assert.Equal("Đã có câu hỏi cùng nội dung trong chủ đề này", (string)twice["mess"]);
            // CheckTypeQuestion returns the seeded Choice flag: 1 for type 2 and 0 for type 1.
            Assert.Equal(1, (int)TestApp.Json(Controller().CheckTypeQuestion(2))["Data"]);
            Assert.Equal(0, (int)TestApp.Json(Controller().CheckTypeQuestion(1))["Data"]);
        }

        [Fact]
        public void Search_and_the_duplicate_check_ignore_letter_case_but_not_accents()
        {
            var id = AddQuestion(app, "Đường tròn có mấy tâm?", 2, 1, "1:1", "2");

            // A search with different letter case still finds the question.
            Assert.Equal(new[] { id }, Grid(Controller().GridLibraryQuestionPartial(true, 1, 0, false, "đường TRÒN")));
            // A change of letter case alone is still treated as a duplicate.
            var twice = TestApp.Json(Controller().AddQuestion(1, 2, 2, 1, 0, 1, 0, "đường tròn có mấy TÂM?", "a", 1, "", 0, "", 0, "", 0, "", 0, "", 0, "", 0, "", 0));
            Assert.Equal("Đã có câu hỏi cùng nội dung trong chủ đề này", (string)twice["mess"]);
            // "tam" differs from "tâm" only by an accent, so this add succeeds; AddQuestion itself
            // asserts the success.
            AddQuestion(app, "Đường tròn có mấy tam?", 2, 1, "1:1", "2");
        }

        [Fact]
        public void A_question_is_viewed_and_edited()
        {
            var id = AddQuestion(app, "Một cộng một?", 2, 1, "2:1", "3");

            // The detail view flags the question's type as a choice type and lists both of its
            // answers.
            var detail = (PartialViewResult)Controller().LoadDetailQuestion(id);
            Assert.Equal(1, (int)detail.ViewBag.TypeChoiceQuestionData);
            Assert.Equal(2, ((List<TELRANOR.Model.Models.Answer>)detail.ViewBag.AnswerDetailData).Count);
            var edit = (PartialViewResult)Controller().LoadContentEditQuestion(id);
            Assert.Equal(1, (int)edit.ViewBag.NumberChoiceAnswer);
            // Topic 2 maps back to course 1.
            Assert.Equal(1, (int)TestApp.Json(Controller().GetIdCourseEditQuestion(2))["course"]);

            // The stored values below show that topic 3, level 2, many-answers on, point 2.5 and
            // the new content were all taken.
            var json = TestApp.Json(Controller().UpdateQuestion(id, 1, 3, 2, 2, 1, 2.5m, 0, "Hai cộng hai?"));
            Assert.Equal("Cập nhật thành công", (string)json["mess"]);
            using (var db = app.Db())
            {
                var question = db.Questions.Find(id);
                Assert.Equal(new object[] { "Hai cộng hai?", 3, 2, true, 2.5m }, new object[] { question.Name, question.TopicId, question.LevelId, question.ManyAnswer, question.Point });
            }
        }

        [Fact]
        public void Answers_are_edited_removed_and_added_with_one_correct_answer_and_at_most_eight()
        {
            var id = AddQuestion(app, "Chọn số chẵn", 2, 1, "2:1", "3");
            int first, second;
            using (var db = app.Db())
            {
                // The lowest answer ID is the correct "2" and the highest is "3".
                first = db.Answers.Where(x => x.QuestionId == id).Min(x => x.ID);
                second = db.Answers.Where(x => x.QuestionId == id).Max(x => x.ID);
            }

            var edit = (PartialViewResult)Controller().LoadContentEditAnswer(second);
            // The question is single-answer, so the edit view says so.
            Assert.False((bool)edit.ViewBag.MutiQuestionEditAnswer);
            Assert.Equal(0, (int)TestApp.Json(Controller().UpdateAnswer(id, second, "5", 0))["data"]);
            // "2" is still marked correct, so a second correct answer is refused on a
            // single-answer question.
            Assert.Equal("Câu hỏi đang chọn loại một đáp án, chỉ có một đáp án đúng", (string)TestApp.Json(Controller().AddAnswer(id, "4", 1))["mess"]);
            // Removing the correct answer first makes room, so adding "4" as correct then
            // succeeds.
            Assert.Equal(0, (int)TestApp.Json(Controller().RemoveAnswer(first))["data"]);
            Assert.Equal(0, (int)TestApp.Json(Controller().AddAnswer(id, "4", 1))["data"]);
            // The answers now total eight: "5", "4" and the six added here (x0 to x5).
            for (var i = 0; i < 6; i++) Controller().AddAnswer(id, "x" + i, 0);

            // A ninth answer is refused.
            Assert.Equal("Đã vượt quá 8 câu trả lời", (string)TestApp.Json(Controller().AddAnswer(id, "y", 0))["mess"]);
            var list = TestApp.Json(Controller().LoadAnswerQuestion(id))["list"];
            Assert.Equal(8, list.Count());
            // The removed first answer no longer appears in the list.
            Assert.DoesNotContain(list, x => (int)x["ID"] == first);
        }

        private static string Template(string name)
        {
            // The path climbs five folders from the test output directory to the web project's
            // template folder. It depends on how deep the build output sits.
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../TELRANOR.Web/Content/Template", name));
        }

        private int Import(string template, int type, object[][] rows, out int answers, out string errors)
        {
            var controller = Controller();
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            // A copy of the template is filled in and saved to a temporary file, so the shipped
            // template is never changed.
            using (var package = new ExcelPackage(new FileInfo(Template(template))))
            {
                var sheet = package.Workbook.Worksheets[0];
                for (var r = 0; r < rows.Length; r++)
                    for (var c = 0; c < rows[r].Length; c++) sheet.Cells[r + 3, c + 1].Value = rows[r][c];
                package.SaveAs(new FileInfo(file));
            }
            var args = new object[] { file, type, 1, 2, 0, null };
            // The method is private, so it is called by reflection. Its last two parameters are
            // out parameters, which Invoke writes back into the args array, so they are read from
            // args afterwards.
            var count = (int)typeof(QuestionController).GetMethod("ReadQuestionFromExcel", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(controller, args);
            File.Delete(file);
            answers = (int)args[4];
            errors = (string)args[5];
            return count;
        }

        [Fact]
        public void The_choice_template_imports_its_rows_and_reports_the_wrong_ones()
        {
            var count = Import("TemplateChoice.xlsx", 1, new[]
            {
                new object[] { 1, "Thủ đô?", "Nhận biết", "không", 1, "Hà Nội", "đúng", "Huế", "sai" },
                new object[] { 2, "Số chẵn?", "Thông hiểu", "có", 0.5, "2", "Đúng", "4", "đúng", "5", "sai" },
                new object[] { 3, "Số lẻ?", "Nhận biết", "Không", 1, "3", "đúng", "4", "sai" },
                new object[] { 4, "", "Nhận biết", "không", 1, "a", "đúng", "b", "sai" },
                new object[] { 5, "Độ khó sai", "Khó", "không", 1, "a", "đúng", "b", "sai" },
                new object[] { 6, "Nhiều đáp án sai", "Nhận biết", "nhiều", 1, "a", "đúng", "b", "sai" },
                new object[] { 7, "Thiếu đáp án hai", "Nhận biết", "không", 1, "a", "đúng" },
                new object[] { 8, "Đáp án lạ", "Nhận biết", "không", 1, "a", "phải", "b", "sai" },
                new object[] { 9, "Điểm chữ", "Nhận biết", "không", "abc", "a", "đúng", "b", "sai" },
                new object[] { 10, "Điểm gõ nhầm", "Nhận biết", "không", "1a5", "a", "đúng", "b", "sai" },
            }, out var answers, out var errors);

            // Only items 1 to 3 are valid, and they carry 2 + 3 + 2 = 7 answers.
            Assert.Equal(3, count);
            Assert.Equal(7, answers);
            // Each refused item is reported with its sheet row. The list shows a blank content, an
            // unknown level, a many-answers value other than có or không, a missing second answer,
            // and a correctness word other than sai or đúng. It also shows a point that is text
            // and one that is mistyped.
            Assert.Equal("Nội dung câu hỏi trống, dòng 6<br>Độ khó nhập chưa đúng, dòng 7<br>Thông tin nhiều đáp án câu hỏi chưa đúng, chỉ là có hoặc không, dòng 8<br>"
                + "Nội dung câu trả lời thứ hai trống, dòng 9<br>Đáp án câu trả lời thứ nhất không đúng, chỉ là sai hoặc đúng, dòng 10<br>Điểm câu hỏi đang nhập không phải là số, dòng 11<br>"
                + "Điểm câu hỏi đang nhập không phải là số, dòng 12<br>", errors);
            // The imported questions show up under course 1, topic 2.
            Assert.Equal(3, Grid(Controller().GridLibraryQuestionPartial(true, 1, 2, false, null)).Count);
            using (var db = app.Db())
            {
                var even = db.Questions.Single(x => x.Name == "Số chẵn?");
                Assert.True(even.ManyAnswer);
                Assert.Equal(0.5m, even.Point);
                // For "Số chẵn?", "có" turned on many-answers and the point 0.5 was kept. The
                // correctness words "Đúng" and "đúng" were both read as correct.
                Assert.Equal(new[] { true, true, false }, db.Answers.Where(x => x.QuestionId == even.ID).OrderBy(x => x.ID).Select(x => x.Correct));
            }
        }

        [Fact]
        public void The_essay_template_imports_content_level_point_and_lines()
        {
            var count = Import("TemplateNonChoice.xlsx", 2, new[]
            {
                new object[] { 1, "Chứng minh định lý", "Nhận biết", 2, 5 },
                new object[] { 2, "Không có số dòng", "Nhận biết", 2 },
                new object[] { 3, "Số dòng lẻ", "Nhận biết", 2, 2.5 },
            }, out var answers, out var errors);

            // Only the first item imports. The second has no line count, and a fractional count
            // like 2.5 is rejected as not a number.
            Assert.Equal(1, count);
            Assert.Equal("Số dòng trống để trả lời câu hỏi chưa có, dòng 4<br>Số dòng trống để trả lời đang nhập không phải là số, dòng 5<br>", errors);
            using (var db = app.Db())
            {
                var question = db.Questions.Single();
                // The level name resolves to level 3, the "Nhận biết" belonging to type 1, rather
                // than level 1, which has the same name under type 2.
                Assert.Equal(new object[] { 1, 3, 2m, 5 }, new object[] { question.TypeId, question.LevelId, question.Point, question.LineNumber });
            }
        }
    }
}
