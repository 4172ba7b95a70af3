/*
 * Drives ExamController against data seeded by QuestionTests.Seed. The tests cover exam sets,
 * their structure of level rows (level, count, topic), essays, generated child tests, deletion,
 * and preview, print and export. Every call goes through Controller(), which starts a new request
 * first, so no controller state carries over between calls. The database, read through app.Db(),
 * is the only shared state. ExamWithStructure builds the common fixture of six questions plus one
 * exam set with two level rows and an essay. ResultExtensions gives direct access to the ViewData
 * of a view or partial result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Data.Utility;
using TELRANOR.Model.Models;
using TELRANOR.Web.Controllers;
using TELRANOR.Web.Models;
using Xunit;

namespace TELRANOR.Tests
{
    public class ExamTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own TestApp and
        /// disposes it through Dispose.
        /// </summary>
        private readonly TestApp app = new TestApp();

        public ExamTests()
        {
            // Seeding must happen before any controller call, because the counts of courses, types
            // and topics asserted below come from it.
            QuestionTests.Seed(app);
        }

        public void Dispose()
        {
            app.Dispose();
        }

        private ExamController Controller()
        {
            app.NewRequest();
            return app.Controller<ExamController>();
        }

        /// <summary>
        /// Creates an exam set with CreateExamDefault(1, 2), requires result code 0, and returns
        /// the new id read from the JSON.
        /// </summary>
        private int NewExam()
        {
            var json = TestApp.Json(Controller().CreateExamDefault(1, 2));
            Assert.Equal(0, (int)json["result"]);
            return (int)json["id"];
        }

        /// <summary>An exam set over topic 2 asking 3 questions of level 1 (of 4) and 1 of level 2 (of 1), with one essay.</summary>
        private int ExamWithStructure()
        {
            // Per the summary, these are four level-1 questions on topic 2; the topic-3 question
            // added next must never be counted for topic 2.
            for (var i = 1; i <= 4; i++) QuestionTests.AddQuestion(app, "Câu nhận biết " + i, 2, 1, "a:1", "b");
            QuestionTests.AddQuestion(app, "Câu thông hiểu", 2, 2, "a:1", "b");
            QuestionTests.AddQuestion(app, "Câu chủ đề khác", 3, 1, "a:1", "b");
            var exam = NewExam();
            // A single call records both level rows, which GridExamLevelPartial later lists as
            // 1:3:2 and 2:1:2.
            Assert.Equal(0, (int)TestApp.Json(Controller().EditModesAddNewExamLevelPartial(2, exam, 1, 1, 3, 2, 1, 0, 0, 0, 0))["result"]);
            Controller().AddExamEssayQuestion(exam, 1, "Chứng minh", 3, "", 0, "", 0, "", 0, "", 0);
            return exam;
        }

        private List<int> Questions(int test)
        {
            // Ordering by the link row's ID gives the order in which questions were stored in the
            // test, and the shuffle and preview checks compare that order.
            using (var db = app.Db()) return db.TestQuestions.Where(x => x.TestId == test).OrderBy(x => x.ID).Select(x => x.QuestionId).ToList();
        }

        [Fact]
        public void Index_lists_the_courses_types_levels_and_the_topics_of_the_chosen_course()
        {
            // The filter is set in one request and read by Index in another, so it must outlive
            // the controller.
            Controller().SetCourseFilter(1);
            var result = (ViewResult)Controller().Index();

            Assert.Equal(1, ((List<Course>)result.ViewBag.CourseFilterLayoutData).Single().ID);
            Assert.Equal(2, ((List<TypeQuestion>)result.ViewBag.TypeQuestionData).Count);
            Assert.Equal(3, ((List<Topic>)result.ViewBag.TopicFilterData).Count);
        }

        [Fact]
        public void The_exam_list_filters_and_deactivates_reactivates_and_deletes()
        {
            var mine = NewExam();
            var other = NewExam();
            // The second set gets another creator and a name containing "kỳ" so that each filter
            // below can single one set out.
            using (var db = app.Db()) { db.Exams.Find(other).CreateBy = "other"; db.Exams.Find(other).Name = "Giữa kỳ"; db.SaveChanges(); }
            Func<ActionResult, IEnumerable<int>> ids = r => ((IEnumerable<ExamViewModel>)((PartialViewResult)r).Model).Select(x => x.ID);

            // The unfiltered list shows the later-created set first.
            Assert.Equal(new[] { other, mine }, ids(Controller().GridExamPartial(true, 1, false, null)));
            // The only difference between the two sets is CreateBy, so a true third argument keeps
            // just the signed-in user's sets.
            Assert.Equal(new[] { mine }, ids(Controller().GridExamPartial(true, 1, true, null)));
            Assert.Equal(new[] { other }, ids(Controller().GridExamPartial(true, 1, false, "kỳ")));
            // Delete here deactivates: the active list comes back empty, while the inactive list
            // in the next call shows the set.
            Assert.Empty(ids(Controller().EditModesDeleteExamPartial(new ExamViewModel { ID = mine }, true, 1, true)));
            Assert.Equal(new[] { mine }, ids(Controller().GridExamPartial(false, 1, false, null)));
            // Reactivation and then deletion of the other set each return the refreshed list,
            // which now holds only mine.
            Assert.Equal(new[] { mine }, ids(Controller().ActiveDataExam(mine, 1, true, true, 0)));
            Assert.Equal(new[] { mine }, ids(Controller().RemoveDataExam(other, 1, true, false)));
        }

        [Fact]
        public void A_new_exam_set_gets_a_code_and_is_cancelled_with_its_structure()
        {
            var exam = NewExam();
            Controller().EditModesAddNewExamLevelPartial(2, exam, 1, 1, 1, 2, 0, 0, 0, 0, 0);
            using (var db = app.Db())
            {
                // The set code starts with BD2 and has no hyphen; hyphens appear only in the names
                // of generated tests.
                Assert.StartsWith("BD2", db.Exams.Find(exam).Code);
                Assert.DoesNotContain("-", db.Exams.Find(exam).Code);
                Assert.Equal(1, db.ExamLevels.Count(x => x.ExamId == exam));
            }

            Assert.Equal(0, (int)TestApp.Json(Controller().DeleteExamDefault(exam))["result"]);
            // A second delete of the same set returns the missing-set message instead of result 0.
            Assert.Equal("Không tồn tại thông tin bộ đề", (string)TestApp.Json(Controller().DeleteExamDefault(exam))["message"]);
            using (var db = app.Db()) Assert.False(db.ExamLevels.Any());
            Assert.Equal(1, (int)TestApp.Json(Controller().LoadCourseEditByTopic(2))["course"]);
        }

        [Fact]
        public void The_structure_is_checked_against_the_questions_available_and_against_repeated_levels()
        {
            var exam = ExamWithStructure();
            // Topic 2 holds four level-1 questions; topic 0 gives 5 because the topic-3 question
            // is counted too, so 0 means every topic.
            Assert.Equal(4, (int)TestApp.Json(Controller().LoadNumberExamByLevel(1, 2, 1, 0))["number"]);
            Assert.Equal(5, (int)TestApp.Json(Controller().LoadNumberExamByLevel(1, 0, 1, 0))["number"]);
            var rows = ((IEnumerable<ExamLevelViewModel>)((PartialViewResult)Controller().GridExamLevelPartial(exam, 1)).Model).ToList();
            Assert.Equal(new[] { "1:3:2", "2:1:2" }, rows.Select(x => x.LevelId + ":" + x.Number + ":" + x.TopicId));
            var nb = rows[0];

            nb.Number = 5;
            // 5 exceeds the 4 level-1 questions available on topic 2 and is refused; 4 is
            // accepted.
            Assert.Equal("Số câu hỏi của độ khó này không đủ", Controller().EditModesUpdateExamLevelPartial(nb, exam, 1, 2).ViewData()["EditError"]);
            nb.Number = 4;
            Assert.Null(Controller().EditModesUpdateExamLevelPartial(nb, exam, 1, 2).ViewData()["EditError"]);
            var again = new ExamLevelViewModel { ExamId = exam, LevelId = 2, Number = 1 };
            // A second level-2 row is refused, whether added directly or made by switching the
            // level-1 row to level 2.
            Assert.Equal("Đã có độ khó này không thể thêm nữa", Controller().EditModesAddNewExamLevelEditPartial(again, exam, 1, 2).ViewData()["EditError"]);
            nb.LevelId = 2;
            Assert.Equal("Đã có độ khó này không thể thêm nữa", Controller().EditModesUpdateExamLevelEditPartial(nb, exam, 1, 2).ViewData()["EditError"]);
            var mine = new ExamLevelViewModel { ExamId = exam, LevelId = 3, Number = 1, Type = 1 };
            // A level-3 row asking for one question is refused with the not-enough message.
            Assert.Equal("Số câu hỏi của độ khó này không đủ", Controller().EditModesAddNewExamLevelEditPartial(mine, exam, 1, 2).ViewData()["EditError"]);

            Controller().EditModesDeleteExamLevelPartial(rows[1], exam, 1);
            // After the level-2 row is removed, only the level-1 row remains, still holding the
            // updated count of 4.
            using (var db = app.Db()) Assert.Equal(new[] { 4 }, db.ExamLevels.Where(x => x.ExamId == exam).Select(x => x.Number));
            Controller().EditModesAddNewExamLevelEditPartial(new ExamLevelViewModel { ExamId = exam, LevelId = 2, Number = 1 }, exam, 1, 2);
            Controller().EditModesAddNewExamLevelEditPartial(new ExamLevelViewModel { ExamId = exam, LevelId = 3, Number = 0, Type = 1 }, exam, 1, 2);
            // Rows asking for zero questions pass the check, and every row takes topic 2 from the
            // call.
            using (var db = app.Db()) Assert.Equal(new[] { 2, 2, 2 }, db.ExamLevels.Where(x => x.ExamId == exam).Select(x => x.TopicId));
        }

        [Fact]
        public void Essays_are_added_to_the_exam_set()
        {
            var exam = NewExam();
            var json = TestApp.Json(Controller().AddExamEssayQuestion(exam, 1, "&lt;b&gt;Câu một&lt;/b&gt;", 2, "Câu hai", 1, "", 0, "", 0, "", 0));

            Assert.Equal("Thêm 2câu hỏi thành công", (string)json["message"]);
            var essays = ((IEnumerable<QuestionEssay>)((PartialViewResult)Controller().GridExamEssayLevelPartial(exam, 1)).Model).ToList();
            Assert.Equal(new[] { "Câu một:2", "Câu hai:1" }, essays.Select(x => x.Name + ":" + x.Point));
        }

        [Fact]
        public void Generated_child_tests_hold_the_structures_questions_shuffled_and_are_listed_regenerated_and_removed()
        {
            var exam = ExamWithStructure();
            // The zero-count level-3 row must not change which questions the tests receive.
            Controller().EditModesAddNewExamLevelEditPartial(new ExamLevelViewModel { ExamId = exam, LevelId = 3, Number = 0 }, exam, 1, 2);
            var json = TestApp.Json(Controller().AddExam(exam, 1, new[] { 2 }, "Kiểm tra", 5, 45, "Trắc nghiệm", 7, 3));
            Assert.Equal(0, (int)json["result"]);

            var tests = ((IEnumerable<TestViewModel>)((PartialViewResult)Controller().LoadTestByExam(exam, 1)).Model).ToList();
            // This call yields six tests, named as the set code, a hyphen and 001 to 006.
            Assert.Equal(6, tests.Count);
            Assert.All(tests, t => Assert.Matches("^BD2[0-9]+-00[1-6]$", t.Name));
            var original = Questions(tests[0].ID);
            using (var db = app.Db())
            {
                var levels = db.Questions.Where(x => original.Contains(x.ID)).ToList();
                // The structure is met exactly: three level-1 and one level-2 question from topic
                // 2, with no repeats.
                Assert.Equal(3, levels.Count(x => x.LevelId == 1 && x.TopicId == 2));
                Assert.Equal(1, levels.Count(x => x.LevelId == 2 && x.TopicId == 2));
                Assert.Equal(4, original.Distinct().Count());
            }
            Assert.All(tests, t => Assert.Equal(original.OrderBy(x => x), Questions(t.ID).OrderBy(x => x)));
            // Every test holds the same four questions, but at least two tests order them
            // differently.
            Assert.True(tests.Select(t => string.Join(",", Questions(t.ID))).Distinct().Count() > 1);

            Assert.Equal(0, (int)TestApp.Json(Controller().EditExam(exam, 1, 2, "Kiểm tra lại", 2, 45, "Trắc nghiệm"))["result"]);
            tests = ((IEnumerable<TestViewModel>)((PartialViewResult)Controller().LoadTestByExam(exam, 1)).Model).ToList();
            // EditExam replaces the tests: two remain, each still holding four distinct questions.
            Assert.Equal(2, tests.Count);
            Assert.All(tests, t => Assert.Equal(4, Questions(t.ID).Distinct().Count()));

            Assert.Equal(0, (int)TestApp.Json(Controller().RemoveTest(tests[0].ID, exam))["result"]);
            // Removing a test twice gives the missing-test message the second time; NumberTest,
            // the link rows and the question rows follow the removal.
            Assert.Equal("Không tồn tại dữ liệu đề thi", (string)TestApp.Json(Controller().RemoveTest(tests[0].ID, exam))["message"]);
            using (var db = app.Db())
            {
                Assert.Equal(1, db.Exams.Find(exam).NumberTest);
                Assert.Equal(new[] { tests[1].ID }, db.ExamTests.Where(x => x.ExamId == exam).Select(x => x.TestId));
                Assert.Empty(Questions(tests[0].ID));
            }
            // a test added after a removal takes a code that no test of the set holds
            Assert.Equal(0, (int)TestApp.Json(Controller().AddExam(exam, 1, new[] { 2 }, "Kiểm tra", 0, 45, "Trắc nghiệm", 7, 3))["result"]);
            var names = ((IEnumerable<TestViewModel>)((PartialViewResult)Controller().LoadTestByExam(exam, 1)).Model).Select(t => t.Name).ToList();
            Assert.Equal(names.Distinct(), names);
            var empty = NewExam();
            // A set with no level rows cannot generate tests.
            Assert.Equal("Chưa phân bổ cơ cấu đề", (string)TestApp.Json(Controller().AddExam(empty, 1, null, "x", 1, 1, "x", 1, 1))["message"]);
            // Asks for 5 level-1 questions on topic 2 when only 4 exist, so both AddExam and
            // EditExam refuse.
            Controller().EditModesAddNewExamLevelPartial(2, empty, 1, 1, 5, 2, 0, 0, 0, 0, 0);
            Assert.Equal("Số câu hỏi của độ khó này không đủ", (string)TestApp.Json(Controller().AddExam(empty, 1, null, "x", 1, 1, "x", 1, 1))["message"]);
            Assert.Equal("Số câu hỏi của độ khó này không đủ", (string)TestApp.Json(Controller().EditExam(empty, 1, 2, "x", 1, 1, "x"))["message"]);
        }

        [Fact]
        public void Deleting_an_exam_set_removes_its_structure_essays_and_tests_but_not_another_sets()
        {
            var exam = ExamWithStructure();
            Controller().AddExam(exam, 1, null, "Kiểm tra", 1, 45, "Trắc nghiệm", 7, 3);
            var other = NewExam();
            // The other set asks for a single level-1 question, so each of its tests holds exactly
            // one question row.
            Controller().EditModesAddNewExamLevelPartial(2, other, 1, 1, 1, 0, 0, 0, 0, 0, 0);
            Controller().AddExam(other, 1, null, "Khác", 1, 45, "Trắc nghiệm", 10, 0);
            int only;
            // The single level-2 question is used only by the first set's tests.
            using (var db = app.Db()) only = db.Questions.Single(x => x.LevelId == 2).ID;

            Controller().RemoveDataExam(exam, 1, true, false);
            using (var db = app.Db())
            {
                Assert.Equal(new[] { other }, db.Exams.Select(x => x.ID));
                Assert.False(db.ExamLevels.Any(x => x.ExamId == exam) || db.QuestionEssays.Any() || db.ExamTests.Any(x => x.ExamId == exam));
                var tests = db.ExamTests.Where(x => x.ExamId == other).Select(x => x.TestId).ToList();
                Assert.Equal(tests.OrderBy(x => x), db.Tests.Select(x => x.ID).OrderBy(x => x));
                // The remaining TestQuestions count equals the test count, because each of the
                // other set's tests holds one question.
                Assert.Equal(tests.Count, db.TestQuestions.Count());
            }
            app.NewRequest();
            // With its set and tests gone, the level-2 question is no longer held by any test, and
            // the library delete removes it.
            app.Controller<QuestionController>().RemoveDataLibraryQuestion(only, 1, true, false, 0, null);
            using (var db = app.Db()) Assert.Null(db.Questions.Find(only));
        }

        [Fact]
        public void A_test_is_previewed_printed_and_exported_with_its_answers_and_answer_sheet()
        {
            var exam = ExamWithStructure();
            Controller().AddExam(exam, 1, null, "Kiểm tra", 1, 45, "Trắc nghiệm", 7, 3);
            var test = ((IEnumerable<TestViewModel>)((PartialViewResult)Controller().LoadTestByExam(exam, 1)).Model).Last();
            var order = Questions(test.ID);

            foreach (var result in new[] { Controller().PreViewPrint(test.ID, test.Name, "Kiểm tra", 45, "Trắc nghiệm", 1, exam, 1), Controller().PreViewExport(test.ID, test.Name, "Kiểm tra", 45, "Trắc nghiệm", 1, exam, 0) })
            {
                var view = (ViewResult)result;
                // Print and export both return eight answer rows for the four choice questions.
                Assert.Equal(8, ((List<AnswerViewModel>)view.Model).Count);
                // The view shows only the part of the test name after the hyphen, so "BD2…-003"
                // becomes "003".
                Assert.Equal(test.Name.Split('-')[1], ((Test)view.ViewBag.TestData).Name);
                Assert.Equal("Trường THPT TELRANOR", ((School)view.ViewBag.ShoolData).Name);
                var type = ((List<TypeQuestionGlobal>)view.ViewBag.TypeQuestionData).Single();
                Assert.Equal(order, type.Questions.Select(x => x.ID));
                Assert.Equal(4m, type.Point);
                Assert.Single((List<QuestionEssay>)view.ViewBag.QuestionEssay);
                // PointChoice carries the 7 given to AddExam.
                Assert.Equal(7, (int)view.ViewBag.PointChoice);
            }

            var sheet = (ViewResult)Controller().PreviewAnswerFormOne(test.ID, test.Name, "Kiểm tra", 45, "Trắc nghiệm", 1, exam);
            Assert.Equal("Toán", ((Course)sheet.ViewBag.CourseData).Name);
            var detail = (PartialViewResult)Controller().LoadQuestionByTest(test.ID);
            Assert.Equal(order, ((List<Question>)detail.ViewBag.QuestionDetailData).Select(x => x.ID));
            // Passing 99 where the other calls pass 1 leaves the view without a model.
            Assert.Null(((ViewResult)Controller().PreViewPrint(test.ID, test.Name, "", 45, "", 99, exam, 0)).Model);
        }
    }

    internal static class ResultExtensions
    {
        /// <summary>
        /// The cast to ViewResultBase covers both ViewResult and PartialViewResult; any other
        /// result type throws InvalidCastException.
        /// </summary>
        public static ViewDataDictionary ViewData(this ActionResult result)
        {
            return ((ViewResultBase)result).ViewData;
        }
    }
}
