/*
 * Exercises the student and class-assignment controllers end to end against a new database for
 * each test. Each StudentTests instance builds a TestApp, seeds one school year with a single
 * class, course and address chain through SchoolData.Seed, and signs in the admin. Every
 * controller call goes through SchoolData.Controller, which starts a new request first, so
 * session, cookies and user carry over between calls while each call gets its own context. Results
 * are read back as JSON through TestApp.Json, as partial-view models, or straight from a new
 * database context. The Excel import tests write temporary workbooks and call the private reader
 * methods by reflection, getting the error text back through the out slot of the argument array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Web.Mvc;
using OfficeOpenXml;
using TELRANOR.Model.Models;
using TELRANOR.Web.Controllers;
using TELRANOR.Web.Models;
using Xunit;

namespace TELRANOR.Tests
{
    /// <summary>A school year 2026-2027 with class 10A1 (ID 1) of group 10, the course Toán and one address.</summary>
    internal static class SchoolData
    {
        /// <summary>
        /// Saves in stages because later rows need the IDs of earlier ones: group and year are
        /// saved before the class and course point to them, and province, district and ward are
        /// saved one level at a time.
        /// </summary>
        public static void Seed(TestApp app)
        {
            using (var db = app.Db())
            {
                var school = db.Schools.Add(new School { Name = "Trường THPT Nguyễn Du", ManageBy = "Sở Giáo dục và Đào tạo Hà Nội", Active = true });
                var group = db.GradeGroups.Add(new GradeGroup { Name = "Khối lớp 10", Number = 10, School = school, Active = true });
                var year = db.Scholastics.Add(new Scholastic { Name = "Năm học 2026 - 2027", FromTime = new DateTime(2026, 9, 1), ToTime = new DateTime(2027, 5, 31), Active = true });
                // Saving here fills in year.ID and group.ID with the generated keys, which the
                // class and course rows below refer to.
                db.SaveChanges();
                db.Grades.Add(new Grade { Name = "Lớp 10A1", Prefix = "A1", Number = 10, ScholasticId = year.ID, GradeGroupId = group.ID, Active = true });
                db.Courses.Add(new Course { Name = "Toán", GradeGroupId = group.ID, Active = true });
                var province = db.Provinces.Add(new Province { Code = "01", Name = "Thành phố Hà Nội", Active = true });
                db.SaveChanges();
                var district = db.Districts.Add(new District { Code = "001", Name = "Quận Ba Đình", ProvinceId = province.ID, Active = true });
                db.SaveChanges();
                db.Wards.Add(new Ward { Code = "00001", Name = "Phường Phúc Xá", DistrictId = district.ID, Active = true });
                db.SaveChanges();
            }
            // The user is set on the current context only; NewRequest copies the previous User
            // forward, so every later controller call in the test runs as the admin.
            app.SignInAs(TestApp.AdminUser);
        }

        /// <summary>
        /// Starts a new request before resolving, so each controller gets its own HttpContext while
        /// Session, cookies and user carry over from the previous one.
        /// </summary>
        public static T Controller<T>(TestApp app, string url = "http://localhost/") where T : Controller
        {
            app.NewRequest(url);
            return app.Controller<T>();
        }

        /// <summary>
        /// Passes fixed values for the other arguments, so tests vary only code, name, birthday and
        /// class; grade defaults to the seeded class with ID 1.
        /// </summary>
        public static ActionResult AddStudent(TestApp app, string code, string name, string birthDay, int grade = 1)
        {
            return Controller<StudentController>(app).AddData(code, name, 1, birthDay, "0901", 1, 1, 1, "12 Hàng Bông", grade);
        }
    }

    public class StudentTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own TestApp and
        /// therefore its own database file.
        /// </summary>
        private readonly TestApp app = new TestApp();

        public StudentTests()
        {
            SchoolData.Seed(app);
        }

        /// <summary>
        /// xUnit calls this after each test; it ends the request, disposes the container and
        /// removes the database file.
        /// </summary>
        public void Dispose()
        {
            app.Dispose();
        }

        private StudentController Students()
        {
            return SchoolData.Controller<StudentController>(app);
        }

        private SubClassController SubClass()
        {
            return SchoolData.Controller<SubClassController>(app);
        }

        /// <summary>
        /// Returns the student codes in the class's grid partial in model order; the tests compare
        /// them with ordered arrays, so the order matters.
        /// </summary>
        private List<string> Grid(int grade)
        {
            var model = (IEnumerable<StudentViewModel>)((PartialViewResult)Students().GridStudentPartial(grade, true)).Model;
            return model.Select(x => x.Code).ToList();
        }

        [Fact]
        public void Students_are_added_edited_listed_and_checked()
        {
            // A new student returns code 0; the name is given in lower case with surrounding
            // spaces so that the check below can show it is stored trimmed and upper-cased.
            Assert.Equal(0, (int)TestApp.Json(SchoolData.AddStudent(app, "HS001", " nguyễn văn an ", "05/03/2010"))["code"]);
            // Reusing a code is refused, even with a different name, and the message comes under
            // the key mesasge.
            Assert.Equal("Đã tồn tại mã định danh Bộ TELRANOR&ĐT học sinh: HS001", (string)TestApp.Json(SchoolData.AddStudent(app, "HS001", "Lê B", "01/01/2010"))["mesasge"]);
            // A new code with the same name and birth date as an existing student is refused too;
            // the name here differs from the first one only in case and spaces.
            Assert.Equal("Đã tồn tại thông tin học sinh", (string)TestApp.Json(SchoolData.AddStudent(app, "HS002", "Nguyễn Văn An", "05/03/2010"))["mesasge"]);
            // A null birthday gives code -1 and some message; only the message's presence is
            // checked, not its text.
            var noBirthDay = TestApp.Json(SchoolData.AddStudent(app, "HS003", "Lê C", null));
            Assert.Equal(-1, (int)noBirthDay["code"]);
            Assert.False(string.IsNullOrEmpty((string)noBirthDay["mesasge"]));

            // Only the first student is in class 1, so the three refused calls left nothing
            // behind.
            Assert.Equal(new[] { "HS001" }, Grid(1));
            using (var db = app.Db()) Assert.Equal("NGUYỄN VĂN AN", db.Students.Single().FullName);

            // Edits student 1; the 0 in the fourth argument is expected to clear Male, and the
            // birthday moves by one day.
            var edit = TestApp.Json(Students().EditData(1, "HS001", "Nguyễn Văn Anh", 0, "06/03/2010", "0902", 1, 1, 1, "1 Phố Huế"));
            Assert.Equal("Cập nhật thành công", (string)edit["mesasge"]);
            using (var db = app.Db())
            {
                var s = db.Students.Single();
                Assert.Equal("NGUYỄN VĂN ANH", s.FullName);
                Assert.False(s.Male);
                Assert.Equal(new DateTime(2010, 3, 6), s.BirthDay);
            }

            // District and ward combos are looked up by parent ID, and the test expects ID 1 to
            // reach the seeded province and district.
            var districts = (List<District>)((PartialViewResult)Students().ComboboxDistrictPartital(1)).Model;
            Assert.Equal("Quận Ba Đình", districts.Single().Name);
            Assert.Equal("Phường Phúc Xá", ((List<Ward>)((PartialViewResult)Students().ComboboxWardPartital(1)).Model).Single().Name);

            // the page opens while no grade group is active
            using (var db = app.Db()) { db.GradeGroups.Single().Active = false; db.SaveChanges(); }
            // Each Db() call is a new context, so the deactivation is already saved when Index
            // reads the groups.
            Assert.IsType<ViewResult>(Students().Index());
        }

        [Fact]
        public void A_student_leaves_the_class_is_reactivated_moved_and_deleted_and_keeps_a_class_history()
        {
            SchoolData.AddStudent(app, "HS001", "Nguyễn Văn An", "05/03/2010");
            SchoolData.AddStudent(app, "HS002", "Trần Thị Bình", "07/08/2010");
            // Creates class A2 in group 1 of year 1, which the history check below expects to be
            // named with the group number; a second A2 is refused whatever its note is.
            Assert.Equal(0, (int)TestApp.Json(Students().AddGrade("A2", 1, 1, "Lớp chọn"))["code"]);
            Assert.Equal("Đã tồn tại tên lớp này", (string)TestApp.Json(Students().AddGrade("A2", 1, 1, ""))["mesasge"]);

            // SwitchData(2, 1, 2) is expected to leave student 2 in class 2 only, which the grid
            // and the class history below confirm.
            Assert.Equal("Chuyển lớp thành công", (string)TestApp.Json(Students().SwitchData(2, 1, 2))["mesasge"]);
            Assert.Equal(new[] { "HS002" }, Grid(2));
            // The history comes from ViewBag.SubClassData rather than the model, and it holds
            // exactly one entry.
            var history = (List<StudentGrade>)((PartialViewResult)Students().LoadSubClass(2)).ViewBag.SubClassData;
            Assert.Equal("Lớp 10A2", history.Single().Grade.Name);

            // The grid's delete mode does not remove student 1: it only makes their class link
            // inactive, and class 1's grid is now empty because student 2 had already moved.
            var grid = (PartialViewResult)Students().EditModesDeletePartial(new StudentViewModel { ID = 1 }, true, 1);
            Assert.Empty((IEnumerable<StudentViewModel>)grid.Model);
            using (var db = app.Db()) Assert.False(db.StudentGrades.Single(x => x.StudentId == 1).Active);

            // the grid that comes back is the class's (gradeid), not the one whose ID is the student's
            grid = (PartialViewResult)Students().ActiveData(2, true, 2);
            Assert.Equal(new[] { "HS002" }, ((IEnumerable<StudentViewModel>)grid.Model).Select(x => x.Code));
            // RemoveData deletes student 2 outright, unlike the delete mode above: class 2's grid
            // empties and the final query finds only HS001 in Students.
            grid = (PartialViewResult)Students().RemoveData(2, true, 2);
            Assert.Empty((IEnumerable<StudentViewModel>)grid.Model);
            // An unknown student ID is reported through ViewData EditError instead of an
            // exception.
            Assert.NotNull(((PartialViewResult)Students().RemoveData(99, true, 2)).ViewData["EditError"]);
            using (var db = app.Db()) Assert.Equal(new[] { "HS001" }, db.Students.Select(x => x.Code).ToArray());
        }

        [Fact]
        public void Promoting_a_class_makes_the_next_year_group_and_class_and_copies_its_students()
        {
            SchoolData.AddStudent(app, "HS001", "Nguyễn Văn An", "05/03/2010");
            SchoolData.AddStudent(app, "HS002", "Trần Thị Bình", "07/08/2010");

            // UpLevelGrade(1) is expected to create the following year, the group numbered one
            // higher and class 11A1, and to give both active students an active link to it.
            Assert.Equal(0, (int)TestApp.Json(Students().UpLevelGrade(1))["code"]);
            using (var db = app.Db())
            {
                var grade = db.Grades.Single(x => x.Name == "Lớp 11A1");
                Assert.Equal("Năm học 2027 - 2028", db.Scholastics.Single(x => x.ID == grade.ScholasticId).Name);
                Assert.Equal(11, db.GradeGroups.Single(x => x.ID == grade.GradeGroupId).Number);
                Assert.Equal(2, db.StudentGrades.Count(x => x.GradeId == grade.ID && x.Active));
            }
            // Promoting the same class a second time is refused because the target class already
            // exists in that year.
            Assert.Equal("Đã tồn tại lớp 11A1 của năm học 2027 - 2028 này rồi!", (string)TestApp.Json(Students().UpLevelGrade(1))["mesasge"]);
        }

        [Fact]
        public void The_student_import_adds_good_rows_to_the_class_and_reports_bad_ones()
        {
            // A GUID in the file name keeps repeated runs from writing to the same temporary file.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            // Starts from the site's own import template, found five folders up from the test
            // output folder, so the sheet layout is the real one.
            using (var package = new ExcelPackage(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../TELRANOR.Web/Content/Template/TemplateStudent.xlsx"))))
            {
                var sheet = package.Workbook.Worksheets[0];
                // One case per row: two valid rows, with gender in either case, then a bad gender,
                // a birth date not in day/month/year form, an unknown province, a repeated code
                // and an empty name.
                string[][] rows =
                {
                    new[] { "1", "HS101", "Đỗ Minh Đức", "nam", "15/04/2010", "0911", "20 Hàng Gai", "Phúc Xá", "Ba Đình", "Hà Nội" },
                    new[] { "2", "HS102", "Vũ Thu Hà", "Nữ", "21/11/2010", "", "8 Hàng Đào", "Phúc Xá", "Ba Đình", "Hà Nội" },
                    new[] { "3", "HS103", "Ngô Bảo", "khác", "01/01/2010", "", "1 Hàng Ngang", "Phúc Xá", "Ba Đình", "Hà Nội" },
                    new[] { "4", "HS104", "Lý Mai", "nữ", "2010-01-13", "", "2 Hàng Ngang", "Phúc Xá", "Ba Đình", "Hà Nội" },
                    new[] { "5", "HS105", "Hồ Lan", "nữ", "13/01/2010", "", "3 Hàng Ngang", "Phúc Xá", "Ba Đình", "Đà Nẵng" },
                    new[] { "6", "HS101", "Hồ Nam", "nam", "13/01/2010", "", "4 Hàng Ngang", "Phúc Xá", "Ba Đình", "Hà Nội" },
                    new[] { "7", "HS107", "", "nam", "13/01/2010", "", "5 Hàng Ngang", "Phúc Xá", "Ba Đình", "Hà Nội" },
                };
                // Data starts on sheet row 3, so case r lands on row r + 3, and the errors name
                // that sheet row: the bad-gender case at r = 2 is reported as row 5.
                for (var r = 0; r < rows.Length; r++)
                    for (var c = 0; c < rows[r].Length; c++) sheet.Cells[r + 3, c + 1].Value = rows[r][c];
                package.SaveAs(new FileInfo(path));
            }

            // The reader is private, so it is called by reflection; its last parameter is an out
            // string, which Invoke writes back into args[2].
            var read = typeof(StudentController).GetMethod("ReadStudentsFromExcel", BindingFlags.NonPublic | BindingFlags.Instance);
            var args = new object[] { path, 1, null };
            var added = (int)read.Invoke(Students(), args);

            // Only the two valid rows are counted and added; the five errors are joined with <br>
            // in sheet-row order.
            Assert.Equal(2, added);
            Assert.Equal("Giới tính chỉ nhập nam hoặc nữ, dòng 5<br>Ngày sinh học sinh định dạng không đúng, dòng 6<br>"
                + "Chưa tồn tại tỉnh, thành phố: Đà Nẵng, dòng 7<br>Đã tồn tại mã định danh Bộ TELRANOR&ĐT: HS101, dòng 8<br>"
                + "Họ tên học sinh trống, dòng 9<br>", (string)args[2]);
            // The valid students land in class 1, the ID passed as the second argument.
            Assert.Equal(new[] { "HS101", "HS102" }, Grid(1));
            System.IO.File.Delete(path);
        }

        [Fact]
        public void Class_assignment_lists_assigns_refuses_a_second_class_in_the_year_and_removes_with_the_scores()
        {
            SchoolData.AddStudent(app, "HS001", "Nguyễn Văn An", "05/03/2010");
            SchoolData.AddStudent(app, "HS002", "Trần Thị Bình", "07/08/2010");
            SchoolData.AddStudent(app, "HS003", "Lê Văn Cường", "09/09/2010");
            // Creates class 2, then drops students 2 and 3 from class 1, so they have no active
            // class in year 1 while student 1 still does.
            Assert.Equal(0, (int)TestApp.Json(SubClass().AddGrade("A2", 1, 1, ""))["Status"]);
            Students().EditModesDeletePartial(new StudentViewModel { ID = 2 }, true, 1);
            Students().EditModesDeletePartial(new StudentViewModel { ID = 3 }, true, 1);

            // Lists the students free to join class 2 in year 1; student 1 is left out because of
            // the active link to class 1.
            var free = (List<Student>)((PartialViewResult)SubClass().LoadStudentOtherGrade(1, 2)).ViewBag.StudentData;
            Assert.Equal(new[] { "HS002", "HS003" }, free.Select(x => x.Code));
            // Assigning both free students succeeds with Status 0; assigning student 1 is refused
            // with the student's upper-cased name, because that student already has a class this
            // year.
            Assert.Equal(0, (int)TestApp.Json(SubClass().AddSudentSubClass(1, 2, new List<int> { 2, 3 }))["Status"]);
            Assert.Equal("Đã tồn tại chia lớp trong năm học: NGUYỄN VĂN AN", (string)TestApp.Json(SubClass().AddSudentSubClass(1, 2, new List<int> { 1 }))["Notication"]);

            var grid = (PartialViewResult)SubClass().GridSubClassPartial(true, 2, 1);
            var rows = ((IEnumerable<StudentGradeViewModel>)grid.Model).ToList();
            Assert.Equal(new[] { 2, 3 }, rows.Select(x => x.StudentId));

            using (var db = app.Db())
            {
                // A score for student 2 in class 2 is added directly, so the removal below can be
                // shown to delete that student's scores as well.
                db.Scores.Add(new Score { ScholasticId = 1, GradeId = 2, CourseId = 1, StudentId = 2, Type = 1, BirthDay = DateTime.Today, Active = true });
                db.SaveChanges();
            }
            // Removes the row of student 2 (rows[0]) from class 2; the returned grid is class 2 in
            // year 1 and keeps only student 3.
            grid = (PartialViewResult)SubClass().EditModesDeletePartial(new StudentGradeViewModel { ID = rows[0].ID }, true, 2, 1);
            Assert.Equal(new[] { 3 }, ((IEnumerable<StudentGradeViewModel>)grid.Model).Select(x => x.StudentId));
            using (var db = app.Db()) Assert.Empty(db.Scores);

            // Promoting class 2 copies its one remaining student into class 11A2.
            Assert.Equal(0, (int)TestApp.Json(SubClass().UpLevelGrade(1, 2))["Status"]);
            using (var db = app.Db()) Assert.Equal(1, db.StudentGrades.Count(x => x.Grade.Name == "Lớp 11A2"));

            // in the new year, the students without a class of that year are free, whatever class they had before
            Grade next;
            // The new class's year and ID are generated, so they are read back before asking who
            // is free in it.
            using (var db = app.Db()) next = db.Grades.Single(x => x.Name == "Lớp 11A2");
            free = (List<Student>)((PartialViewResult)SubClass().LoadStudentOtherGrade(next.ScholasticId, next.ID)).ViewBag.StudentData;
            Assert.Equal(new[] { "HS001", "HS002" }, free.Select(x => x.Code));
        }

        [Fact]
        public async Task The_class_assignment_import_checks_each_code()
        {
            SchoolData.AddStudent(app, "HS001", "Nguyễn Văn An", "05/03/2010");
            SchoolData.AddStudent(app, "HS002", "Trần Thị Bình", "07/08/2010");
            SubClass().AddGrade("A2", 1, 1, "");
            Students().EditModesDeletePartial(new StudentViewModel { ID = 2 }, true, 1);
            // The sheet has one code column, column 2, under a header in row 1: a free student, a
            // student already in class 1, an unknown code, and then a row with only a number in
            // column 1 for the empty-code case.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            using (var package = new ExcelPackage())
            {
                var sheet = package.Workbook.Worksheets.Add("XepLop");
                sheet.Cells[1, 2].Value = "Mã học sinh";
                sheet.Cells[2, 2].Value = "HS002";
                sheet.Cells[3, 2].Value = "HS001";
                sheet.Cells[4, 2].Value = "HS999";
                sheet.Cells[5, 1].Value = "4";
                package.SaveAs(new FileInfo(path));
            }

            var read = typeof(SubClassController).GetMethod("ReadStudentsFromExcel", BindingFlags.NonPublic | BindingFlags.Instance);
            // The arguments are path, year 1, class 2 and the out slot for the error text, which
            // Invoke fills in at args[3].
            var args = new object[] { path, 1, 2, null };

            // Only student 2 is added; row 3 is refused because student 1 already has a class this
            // year, row 4 because the code is unknown and row 5 because the code cell is empty.
            Assert.Equal(1, (int)read.Invoke(SubClass(), args));
            Assert.Equal("Năm học này học sinh NGUYỄN VĂN AN đã được chia lớp, dòng 3<br>Thông tin học sinh chưa tồn tại, dòng 4<br>Mã học sinh trống, dòng 5<br>", (string)args[3]);
            using (var db = app.Db()) Assert.True(db.StudentGrades.Any(x => x.StudentId == 2 && x.GradeId == 2 && x.Active));

            // a file name sent with its folder is saved in the upload folder under its own name
            using (var web = new WebRoot())
            {
                // Sends the same file through UploadFiles with a folder in its name; student 2 was
                // just assigned above, so row 2 is now refused, which shows that the upload read
                // the file.
                var upload = web.Use(app, SubClass(), new { scholastic = 1, grade = 2 }, WebRoot.File("Lop10/XepLop.xlsx", System.IO.File.ReadAllBytes(path)));
                Assert.StartsWith("Năm học này học sinh TRẦN THỊ BÌNH đã được chia lớp, dòng 2", (string)TestApp.Json(await upload.UploadFiles())["Notication"]);
            }
            System.IO.File.Delete(path);
        }
    }
}
