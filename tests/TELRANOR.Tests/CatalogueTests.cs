/*
 * Drives the catalogue controllers as their grid pages do. Each call builds a POST request from
 * form fields and runs the action through MVC's invoker, so binding, validation and filters apply.
 * Add and update answer with EditError, which is null on success or the controller's refusal
 * message. Saved rows are then checked in the database and taken through deactivate, reactivate
 * and delete. Ids posted as ID=2 or GradeGroupId=1 follow the order in which the test itself added
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using TELRANOR.Data;
using TELRANOR.Model.Models;
using TELRANOR.Web.Controllers;
using Xunit;

namespace TELRANOR.Tests
{
    public class CatalogueTests : IDisposable
    {
        /// <summary>
        /// Names of the grid's add and update actions, and the EditError every controller returns
        /// when model validation fails.
        /// </summary>
        private const string Add = "EditModesAddNewPartial", Update = "EditModesUpdatePartial", Invalid = "Please, correct all errors.";
        private readonly TestApp app = new TestApp();

        public CatalogueTests()
        {
            // Signs in with the three roles that the Level test shows its delete, activate and
            // remove actions require. All other tests run under this sign-in too.
            app.SignInAs(TestApp.AdminUser, "ActiveLevel", "DeactiveLevel", "RemoveLevel");
        }

        public void Dispose()
        {
            app.Dispose();
        }

        /// <summary>Runs an action as a request with these form values would: model binding, validation and filters.</summary>
        private ActionResult Call<T>(string action, params string[] fields) where T : Controller
        {
            // Every request carries active=true unless a field already sets active. Only the part
            // after the first '=' is escaped, so "Name=Hà Nội" is sent as
            // Name=H%C3%A0%20N%E1%BB%99i.
            var query = string.Join("&", fields.Concat(fields.Any(x => x.StartsWith("active=")) ? new string[0] : new[] { "active=true" })
                .Select(x => x.Substring(0, x.IndexOf('=') + 1) + Uri.EscapeDataString(x.Substring(x.IndexOf('=') + 1))));
            // Values travel in the query string, which MVC's default value providers read during
            // binding.
            app.NewRequest("http://localhost/" + typeof(T).Name + "/" + action + "?" + query);
            // The method has no public setter, so a private field is written by reflection.
            // Without it the request stays a GET and POST-only actions are not found, as the GET
            // in the Grade test shows.
            typeof(HttpRequest).GetField("http_method", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(app.Context.Request, "POST"); // as the pages send it
            var invoker = new Invoker();
            // InvokeAction returns false when no action of that name accepts the request.
            // Asserting true turns that into a test failure rather than a null result.
            Assert.True(invoker.InvokeAction(app.Controller<T>().ControllerContext, action));
            return invoker.Result;
        }

        private string Post<T>(string action, params string[] fields) where T : Controller
        {
            // Every posting action used here answers with a partial view whose EditError is null
            // on success or holds the refusal text.
            return (string)((PartialViewResult)Call<T>(action, fields)).ViewData["EditError"];
        }

        private PartialViewResult Grid<T>(bool active) where T : Controller
        {
            // Grid actions are named Grid{Entity}Partial, so ProvinceController gives
            // GridProvincePartial; active picks the active or the inactive list.
            return (PartialViewResult)Call<T>("Grid" + typeof(T).Name.Replace("Controller", "") + "Partial", "active=" + active);
        }

        private List<int> Ids<T>(bool active) where T : Controller
        {
            // Rows are read through reflection on an ID property, so any row type with an int ID
            // works.
            return ((IEnumerable<object>)Grid<T>(active).Model).Select(x => (int)x.GetType().GetProperty("ID").GetValue(x)).ToList();
        }

        private TResult Db<TResult>(Func<GDDbContext, TResult> read)
        {
            // Uses a new context per read, disposed at once, so each check sees what the actions
            // saved.
            using (var db = app.Db()) return read(db);
        }

        /// <summary>Deactivates the row (it moves to the inactive list), reactivates it, then deletes it.</summary>
        private void DeactivateReactivateDelete<T>(int id) where T : Controller
        {
            Assert.Null(Post<T>("EditModesDeletePartial", "ID=" + id));
            Assert.DoesNotContain(id, Ids<T>(true));
            Assert.Contains(id, Ids<T>(false));
            // ActiveData posted with active=false brings the row back into the active list.
            Assert.Null(Post<T>("ActiveData", "id=" + id, "active=false"));
            Assert.Contains(id, Ids<T>(true));
            Assert.Null(Post<T>("RemoveData", "id=" + id));
            Assert.DoesNotContain(id, Ids<T>(true).Concat(Ids<T>(false)));
        }

        /// <summary>
        /// Captures the action result instead of executing it, so no view is rendered and the
        /// result object can be inspected.
        /// </summary>
        private class Invoker : ControllerActionInvoker
        {
            public ActionResult Result;

            protected override void InvokeActionResult(ControllerContext controllerContext, ActionResult actionResult)
            {
                Result = actionResult;
            }
        }

        [Fact]
        public void Province_add_duplicate_edit_deactivate_reactivate_delete()
        {
            Assert.Null(Post<ProvinceController>(Add, "Code=HN", "Name=Hà Nội"));
            Assert.Null(Post<ProvinceController>(Add, "Code=HP", "Name=Hải Phòng"));
            // A repeated code and a repeated name are each refused with a message naming the
            // clashing value.
            Assert.Equal("Đã tồn tại mã tỉnh thành: HN", Post<ProvinceController>(Add, "Code=HN", "Name=Huế"));
            Assert.Equal("Đã tồn tại tên tỉnh thành: Hà Nội", Post<ProvinceController>(Add, "Code=X", "Name=Hà Nội"));
            // An empty Name fails validation and gets the generic message rather than a domain
            // one.
            Assert.Equal(Invalid, Post<ProvinceController>(Add, "Code=X", "Name="));
            var id = Db(db => db.Provinces.Single(x => x.Code == "HP").ID);

            // Renaming to another province's name is refused on update just as on add.
            Assert.Equal("Đã tồn tại tên tỉnh thành: Hà Nội", Post<ProvinceController>(Update, "ID=" + id, "Code=HP", "Name=Hà Nội"));
            Assert.Null(Post<ProvinceController>(Update, "ID=" + id, "Code=HPG", "Name=TP Hải Phòng"));
            var row = Db(db => db.Provinces.Find(id));
            Assert.Equal("TP Hải Phòng", row.Name);
            // After the edit, CreateBy is still the signed-in admin and the row is still active.
            Assert.Equal(TestApp.AdminUser, row.CreateBy);
            Assert.True(row.Active);

            DeactivateReactivateDelete<ProvinceController>(id);
        }

        [Fact]
        public void District_belongs_to_its_province_and_names_are_unique_within_it()
        {
            Post<ProvinceController>(Add, "Code=HN", "Name=Hà Nội");
            Post<ProvinceController>(Add, "Code=HP", "Name=Hải Phòng");
            // The district grid supplies the province list in ViewData["Province"], in this order.
            Assert.Equal(new[] { "Hà Nội", "Hải Phòng" }, ((List<Province>)Grid<DistrictController>(true).ViewData["Province"]).Select(x => x.Name));

            Assert.Null(Post<DistrictController>(Add, "Code=BD", "Name=Ba Đình", "ProvinceId=1"));
            Assert.Equal("Đã tồn tại tên quận huyện: Ba Đình", Post<DistrictController>(Add, "Code=BD2", "Name=Ba Đình", "ProvinceId=1"));
            // Names need only be unique within a province, while codes must be unique across all
            // provinces, as the next line shows.
            Assert.Null(Post<DistrictController>(Add, "Code=BD2", "Name=Ba Đình", "ProvinceId=2"));
            Assert.Equal("Đã tồn tại mã quận huyện: BD", Post<DistrictController>(Add, "Code=BD", "Name=Lê Chân", "ProvinceId=2"));
            Assert.Equal(Invalid, Post<DistrictController>(Add, "Code=", "Name=Lê Chân", "ProvinceId=2"));

            // Moving district 2 into province 1 under the name Ba Đình clashes with district 1
            // there.
            Assert.Equal("Đã tồn tại tên quận huyện: Ba Đình", Post<DistrictController>(Update, "ID=2", "Code=BD2", "Name=Ba Đình", "ProvinceId=1"));
            Assert.Null(Post<DistrictController>(Update, "ID=2", "Code=LC", "Name=Lê Chân", "ProvinceId=2"));
            Assert.Equal("Lê Chân", Db(db => db.Districts.Find(2).Name));

            DeactivateReactivateDelete<DistrictController>(2);
        }

        [Fact]
        public void Ward_belongs_to_its_district_and_names_are_unique_within_it()
        {
            Post<ProvinceController>(Add, "Code=HN", "Name=Hà Nội");
            Post<DistrictController>(Add, "Code=BD", "Name=Ba Đình", "ProvinceId=1");
            Post<DistrictController>(Add, "Code=HK", "Name=Hoàn Kiếm", "ProvinceId=1");
            // Each district in ViewData is loaded with its Province; both districts here belong to
            // Hà Nội.
            Assert.Equal(new[] { "Hà Nội", "Hà Nội" }, ((List<District>)Grid<WardController>(true).ViewData["District"]).Select(x => x.Province.Name));

            Assert.Null(Post<WardController>(Add, "Code=PX", "Name=Phúc Xá", "DistrictId=1"));
            Assert.Equal("Đã tồn tại tên quận huyện: Phúc Xá", Post<WardController>(Add, "Code=PX2", "Name=Phúc Xá", "DistrictId=1"));
            // Ward names may repeat in another district, but codes must be unique overall, as the
            // next line shows.
            Assert.Null(Post<WardController>(Add, "Code=PX2", "Name=Phúc Xá", "DistrictId=2"));
            Assert.Equal("Đã tồn tại mã quận huyện: PX", Post<WardController>(Add, "Code=PX", "Name=Hàng Trống", "DistrictId=2"));
            Assert.Equal(Invalid, Post<WardController>(Add, "Code=HT", "Name=", "DistrictId=2"));

            // Updating ward 2 to code PX clashes with ward 1 even though the two sit in different
            // districts.
            Assert.Equal("Đã tồn tại mã quận huyện: PX", Post<WardController>(Update, "ID=2", "Code=PX", "Name=Hàng Trống", "DistrictId=2"));
            Assert.Null(Post<WardController>(Update, "ID=2", "Code=HT", "Name=Hàng Trống", "DistrictId=2"));
            Assert.Equal("Hàng Trống", Db(db => db.Wards.Find(2).Name));

            DeactivateReactivateDelete<WardController>(2);
        }

        [Fact]
        public void Scholastic_is_named_from_its_years_and_must_start_before_it_ends()
        {
            // The add form posts only dates, and the name is built from the two years, as "Năm học
            // 2024 - 2025" shows.
            Assert.Null(Post<ScholasticController>(Add, "FromTime=2024-09-05", "ToTime=2025-05-31"));
            Assert.Null(Post<ScholasticController>(Add, "FromTime=2025-09-05", "ToTime=2026-05-31"));
            Assert.Equal("Năm học 2024 - 2025", Db(db => db.Scholastics.Find(1).Name));
            // Different dates in the same pair of years give the same name, which is refused.
            Assert.Equal("Đã tồn tại tên năm học: Năm học 2024 - 2025", Post<ScholasticController>(Add, "FromTime=2024-09-01", "ToTime=2025-06-30"));
            // The start must come before the end. The message repeats both posted dates as
            // dd/MM/yyyy, start first.
            Assert.Equal("Thời gian bắt đầu phải nhỏ hơn thời gian kết thúc: 31/05/2027 - 05/09/2026", Post<ScholasticController>(Add, "FromTime=2027-05-31", "ToTime=2026-09-05"));
            Assert.Equal(Invalid, Post<ScholasticController>(Add, "FromTime=", "ToTime=2026-05-31"));

            // On update, the refusal is worded on the time span and repeats the posted dates,
            // where on add the same dates were refused by name.
            Assert.Equal("Đã tồn tại thời gian năm học: 01/09/2024 - 30/06/2025", Post<ScholasticController>(Update, "ID=2", "FromTime=2024-09-01", "ToTime=2025-06-30"));
            Assert.Null(Post<ScholasticController>(Update, "ID=2", "FromTime=2026-09-05", "ToTime=2027-05-31"));
            Assert.Equal("Năm học 2026 - 2027", Db(db => db.Scholastics.Find(2).Name));

            DeactivateReactivateDelete<ScholasticController>(2);
        }

        [Fact]
        public void GradeGroup_is_named_from_its_number_and_renumbers_its_classes()
        {
            // One school already exists before the test adds anything, so SchoolId=1 is valid.
            Assert.Equal("Trường THPT TELRANOR", ((List<School>)Grid<GradeGroupController>(true).ViewData["School"]).Single().Name);
            Assert.Null(Post<GradeGroupController>(Add, "Number=10", "SchoolId=1"));
            Assert.Null(Post<GradeGroupController>(Add, "Number=11", "SchoolId=1"));
            Assert.Equal("Đã tồn tại tên khối lớp: Khối lớp 10", Post<GradeGroupController>(Add, "Number=10", "SchoolId=1"));
            Assert.Equal(Invalid, Post<GradeGroupController>(Add, "Number=", "SchoolId=1"));
            Post<ScholasticController>(Add, "FromTime=2024-09-05", "ToTime=2025-05-31");
            // Adds a class A1 to grade group 1 so the later renumbering can be seen on it.
            Post<GradeController>(Add, "ScholasticId=1", "GradeGroupId=1", "Prefix=A1");

            Assert.Equal("Đã tồn tại tên khối lớp: Khối lớp 11", Post<GradeGroupController>(Update, "ID=1", "Number=11", "SchoolId=1"));
            // Changing the group's number to 12 renames the group and rewrites its class, giving
            // name "Lớp 12A1" and Number 12.
            Assert.Null(Post<GradeGroupController>(Update, "ID=1", "Number=12", "SchoolId=1"));
            Assert.Equal("Khối lớp 12", Db(db => db.GradeGroups.Find(1).Name));
            var grade = Db(db => db.Grades.Find(1));
            Assert.Equal("Lớp 12A1", grade.Name);
            Assert.Equal(12, grade.Number);

            // Cycles grade group 2 and leaves group 1, which has a class, in place.
            DeactivateReactivateDelete<GradeGroupController>(2);
        }

        [Fact]
        public void Grade_takes_its_name_and_number_from_its_grade_group()
        {
            Post<ScholasticController>(Add, "FromTime=2024-09-05", "ToTime=2025-05-31");
            Post<ScholasticController>(Add, "FromTime=2025-09-05", "ToTime=2026-05-31");
            Post<GradeGroupController>(Add, "Number=10", "SchoolId=1");
            Post<GradeGroupController>(Add, "Number=11", "SchoolId=1");

            // The class name joins the group's number and the prefix, so A1 in group 10 is "Lớp
            // 10A1". The same prefix may be reused in another school year.
            Assert.Null(Post<GradeController>(Add, "ScholasticId=1", "GradeGroupId=1", "Prefix=A1"));
            Assert.Null(Post<GradeController>(Add, "ScholasticId=1", "GradeGroupId=1", "Prefix=A2"));
            Assert.Null(Post<GradeController>(Add, "ScholasticId=2", "GradeGroupId=1", "Prefix=A1"));
            Assert.Equal("Đã tồn tại tên lớp: Lớp 10A1", Post<GradeController>(Add, "ScholasticId=1", "GradeGroupId=1", "Prefix=A1"));
            // An unknown grade group id is refused with its own message, not by validation.
            Assert.Equal("Không tồn tại dữ liệu khối lớp", Post<GradeController>(Add, "ScholasticId=1", "GradeGroupId=9", "Prefix=A1"));
            // An empty GradeGroupId cannot bind to the id, so validation gives the generic
            // message.
            Assert.Equal(Invalid, Post<GradeController>(Add, "ScholasticId=1", "GradeGroupId=", "Prefix=A1"));

            Assert.Equal("Đã tồn tại tên lớp: Lớp 10A1", Post<GradeController>(Update, "ID=2", "ScholasticId=1", "GradeGroupId=1", "Prefix=A1"));
            // Moving class 2 to group 2 with prefix B takes its name and number from that group,
            // giving "Lớp 11B" and 11.
            Assert.Null(Post<GradeController>(Update, "ID=2", "ScholasticId=1", "GradeGroupId=2", "Prefix=B"));
            var grade = Db(db => db.Grades.Find(2));
            Assert.Equal(new object[] { "Lớp 11B", 11, 2 }, new object[] { grade.Name, grade.Number, grade.GradeGroupId });

            app.NewRequest("http://localhost/Grade/RemoveData?id=2&active=true"); // a GET, as a link from another site sends it
            // No action accepts the GET, so the row is untouched; deletion needs the POST that
            // Call sets.
            Assert.False(new Invoker().InvokeAction(app.Controller<GradeController>().ControllerContext, "RemoveData"));
            Assert.NotNull(Db(db => db.Grades.Find(2)));
            DeactivateReactivateDelete<GradeController>(2);
        }

        [Fact]
        public void Course_belongs_to_a_grade_group_and_names_are_unique_within_it()
        {
            Post<GradeGroupController>(Add, "Number=10", "SchoolId=1");
            Post<GradeGroupController>(Add, "Number=11", "SchoolId=1");
            // The course grid supplies both grade groups in ViewData.
            Assert.Equal(2, ((List<GradeGroup>)Grid<CourseController>(true).ViewData["GradeGroup"]).Count);

            Assert.Null(Post<CourseController>(Add, "Name=Toán", "GradeGroupId=1"));
            // The same course name is allowed in another grade group.
            Assert.Null(Post<CourseController>(Add, "Name=Toán", "GradeGroupId=2"));
            Assert.Equal("Đã tồn tại tên môn học: Toán", Post<CourseController>(Add, "Name=Toán", "GradeGroupId=1"));
            Assert.Equal(Invalid, Post<CourseController>(Add, "Name=", "GradeGroupId=1"));

            // Moving course 2 into group 1 as Toán clashes with course 1.
            Assert.Equal("Đã tồn tại tên môn học: Toán", Post<CourseController>(Update, "ID=2", "Name=Toán", "GradeGroupId=1"));
            Assert.Null(Post<CourseController>(Update, "ID=2", "Name=Ngữ văn", "GradeGroupId=1"));
            Assert.Equal("Ngữ văn", Db(db => db.Courses.Find(2).Name));

            DeactivateReactivateDelete<CourseController>(2);
        }

        [Fact]
        public void Level_checks_value_and_name_its_add_and_edit_need_a_sign_in_and_its_three_actions_their_roles()
        {
            Assert.Null(Post<LevelController>(Add, "Name=Giáo viên", "Value=1"));
            Assert.Null(Post<LevelController>(Add, "Name=Tổ trưởng", "Value=2"));
            // Both the value and the name must be unique, and each clash has its own message.
            Assert.Equal("Đã tồn tại giá trị cấp độ: 1", Post<LevelController>(Add, "Name=Hiệu trưởng", "Value=1"));
            Assert.Equal("Đã tồn tại tên cấp độ: Giáo viên", Post<LevelController>(Add, "Name=Giáo viên", "Value=3"));
            Assert.Equal(Invalid, Post<LevelController>(Add, "Name=", "Value=3"));

            Assert.Equal("Đã tồn tại giá trị cấp độ: 1", Post<LevelController>(Update, "ID=2", "Name=Tổ trưởng", "Value=1"));
            Assert.Null(Post<LevelController>(Update, "ID=2", "Name=Hiệu trưởng", "Value=3"));
            Assert.Equal("Hiệu trưởng", Db(db => db.Levels.Find(2).Name));

            // An identity with an empty name is not authenticated, so add and update answer with
            // HttpUnauthorizedResult.
            app.Context.User = new GenericPrincipal(new GenericIdentity(""), new string[0]);
            Assert.IsType<HttpUnauthorizedResult>(Call<LevelController>(Add, "Name=Phó hiệu trưởng", "Value=4"));
            Assert.IsType<HttpUnauthorizedResult>(Call<LevelController>(Update, "ID=2", "Name=Phó hiệu trưởng", "Value=3"));

            // Signed in without the three level roles, delete, activate and remove are all
            // refused, and level 2 stays active.
            app.SignInAs("teacher");
            Assert.IsType<HttpUnauthorizedResult>(Call<LevelController>("EditModesDeletePartial", "ID=2"));
            Assert.IsType<HttpUnauthorizedResult>(Call<LevelController>("ActiveData", "id=2"));
            Assert.IsType<HttpUnauthorizedResult>(Call<LevelController>("RemoveData", "id=2"));
            Assert.True(Db(db => db.Levels.Find(2).Active));

            // Signing back in with the roles lets the deactivate, reactivate and delete cycle run.
            app.SignInAs(TestApp.AdminUser, "ActiveLevel", "DeactiveLevel", "RemoveLevel");
            DeactivateReactivateDelete<LevelController>(2);
        }

        [Fact]
        public void TypeQuestion_add_duplicate_edit_deactivate_reactivate_delete()
        {
            Assert.Null(Post<TypeQuestionController>(Add, "Name=Trắc nghiệm", "Choice=true", "DisplayOrder=1"));
            // Choice is not posted here, so it binds as false.
            Assert.Null(Post<TypeQuestionController>(Add, "Name=Tự luận", "DisplayOrder=2"));
            Assert.Equal("Đã tồn tại tên loại câu hỏi: Tự luận", Post<TypeQuestionController>(Add, "Name=Tự luận", "DisplayOrder=3"));
            Assert.Equal(Invalid, Post<TypeQuestionController>(Add, "Name="));

            Assert.Equal("Đã tồn tại tên loại câu hỏi: Trắc nghiệm", Post<TypeQuestionController>(Update, "ID=2", "Name=Trắc nghiệm"));
            Assert.Null(Post<TypeQuestionController>(Update, "ID=2", "Name=Điền khuyết", "Choice=true", "DisplayOrder=5"));
            var row = Db(db => db.TypeQuestions.Find(2));
            // The update writes Choice and DisplayOrder along with Name.
            Assert.Equal(new object[] { "Điền khuyết", true, 5 }, new object[] { row.Name, row.Choice, row.DisplayOrder });

            DeactivateReactivateDelete<TypeQuestionController>(2);
        }

        [Fact]
        public void TypeScore_add_duplicate_edit_deactivate_reactivate_delete()
        {
            Assert.Null(Post<TypeScoreController>(Add, "Name=Học kỳ 1"));
            Assert.Null(Post<TypeScoreController>(Add, "Name=Học kỳ 2"));
            Assert.Equal("Đã tồn tại tên loại điểm: Học kỳ 1", Post<TypeScoreController>(Add, "Name=Học kỳ 1"));
            Assert.Equal(Invalid, Post<TypeScoreController>(Add, "Name="));

            // Renaming score type 2 to score type 1's name is refused on update as on add.
            Assert.Equal("Đã tồn tại tên loại điểm: Học kỳ 1", Post<TypeScoreController>(Update, "ID=2", "Name=Học kỳ 1"));
            Assert.Null(Post<TypeScoreController>(Update, "ID=2", "Name=Cả năm"));
            Assert.Equal("Cả năm", Db(db => db.TypeScores.Find(2).Name));

            DeactivateReactivateDelete<TypeScoreController>(2);
        }

        [Fact]
        public void LevelQuestion_names_are_unique_within_a_type_and_both_lists_show_the_active_types()
        {
            Post<TypeQuestionController>(Add, "Name=Trắc nghiệm");
            Post<TypeQuestionController>(Add, "Name=Tự luận");

            Assert.Null(Post<LevelQuestionController>(Add, "Name=Dễ", "TypeId=1", "DisplayOrder=1"));
            // Names may repeat across question types but not within one; DisplayOrder may be left
            // out, as the next line does.
            Assert.Null(Post<LevelQuestionController>(Add, "Name=Dễ", "TypeId=2", "DisplayOrder=1"));
            Assert.Equal("Đã tồn tại tên độ khó: Dễ", Post<LevelQuestionController>(Add, "Name=Dễ", "TypeId=1"));
            Assert.Equal(Invalid, Post<LevelQuestionController>(Add, "Name=", "TypeId=1"));

            // Moving level 2 into type 1 under the name Dễ clashes with level 1 there.
            Assert.Equal("Đã tồn tại tên độ khó: Dễ", Post<LevelQuestionController>(Update, "ID=2", "Name=Dễ", "TypeId=1"));
            Assert.Null(Post<LevelQuestionController>(Update, "ID=2", "Name=Khó", "TypeId=1", "DisplayOrder=3"));
            Assert.Equal("Khó", Db(db => db.LevelQuestions.Find(2).Name));

            Post<LevelQuestionController>("EditModesDeletePartial", "ID=2");
            // Even the inactive list's ViewData offers both question types, which are active.
            Assert.Equal(2, ((List<TypeQuestion>)Grid<LevelQuestionController>(false).ViewData["TypeQuestion"]).Count);

            DeactivateReactivateDelete<LevelQuestionController>(2);
        }
    }
}
