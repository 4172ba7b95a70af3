/*
 * Exercises the permission controller for employees, roles, role groups with their menus, and user
 * accounts, including how group edits change users' roles and how accounts then sign in. The
 * constructor adds a second employee, a level, two grade groups and one course and one grade in
 * each to the data TestApp seeds. Each action goes through Permission, a new request signed in as
 * admin. SignIn uses its own request so the account under test really signs in, and RolesOf reads
 * the stored role links straight from the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using Microsoft.AspNet.Identity.EntityFramework;
using TELRANOR.Web;
using TELRANOR.Web.Controllers;
using TELRANOR.Web.Models;
using Xunit;

namespace TELRANOR.Tests
{
    public class PermissionTests : IDisposable
    {
        private const string TeacherRole = "r0000004-0000-0000-0000-000000000000"; // ActiveLevel
        private const string OtherRole = "r0000006-0000-0000-0000-000000000000"; // RemoveLevel
        private readonly TestApp app = new TestApp();

        public PermissionTests()
        {
            using (var db = app.Db())
            {
                // Fixed IDs let the tests refer to employee 2, level 1, and grade group, course
                // and grade 1 or 2 directly.
                db.Database.ExecuteSqlCommand(@"INSERT INTO Employees(ID,Code,FullName,BirthDay,Email,Active) VALUES (2,'GV01','NGUYỄN VĂN AN','1995-03-04 00:00:00','an@telranor.vn',1);
                    INSERT INTO Levels(ID,Name,Value,Active) VALUES (1,'Giáo viên',1,1);
                    INSERT INTO GradeGroups(ID,Name,Number,SchoolId,Active) VALUES (1,'Khối 10',10,1,1),(2,'Khối 11',11,1,1);
                    INSERT INTO Courses(ID,Name,GradeGroupId,Active) VALUES (1,'Hóa 10',1,1),(2,'Hóa 11',2,1);
                    INSERT INTO Grades(ID,Name,GradeGroupId,Active) VALUES (1,'Lớp 10A',1,1),(2,'Lớp 11A',2,1);");
            }
        }

        public void Dispose()
        {
            app.Dispose();
        }

        private PermissionController Permission()
        {
            app.NewRequest("http://localhost/Permission");
            app.SignInAs("admin");
            return app.Controller<PermissionController>();
        }

        private static List<T> Grid<T>(ActionResult result)
        {
            return ((IEnumerable<T>)((PartialViewResult)result).Model).ToList();
        }

        private static string Error(ActionResult result)
        {
            return (string)((PartialViewResult)result).ViewData["EditError"];
        }

        private Task<ActionResult> SignIn(string user, string password)
        {
            app.NewRequest("http://localhost/Account/SignIn");
            return app.Controller<AccountController>().SignIn(user, password);
        }

        private int AddGroup(string name, params string[] roles)
        {
            // Every group built here gets menus 1 and 3, and its ID is then looked up by its name.
            Permission().AddDataApplicationGroup(name, roles, new[] { 1, 3 });
            using (var db = app.Db()) return db.ApplicationGroups.Single(x => x.Name == name).ID;
        }

        /// <summary>
        /// Joins the user to role names through the Identity user-role table and sorts them, so
        /// assertions can compare in order.
        /// </summary>
        private List<string> RolesOf(string userName)
        {
            using (var db = app.Db())
            {
                var userId = db.Users.Single(x => x.UserName == userName).Id;
                var roleIds = db.Set<IdentityUserRole>().Where(x => x.UserId == userId).Select(x => x.RoleId).ToList();
                return db.ApplicationRoles.Where(r => roleIds.Contains(r.Id)).Select(r => r.Name).OrderBy(x => x).ToList();
            }
        }

        [Fact]
        public void Employees_are_added_edited_deactivated_reactivated_and_deleted()
        {
            var list = Grid<EmployeeViewModel>(Permission().EditModesAddNewPartial(new EmployeeViewModel { Code = "GV02", FullName = " trần thị bình ", BirthDay = new DateTime(1996, 5, 6) }, true));
            var added = list.Single(x => x.Code == "GV02");
            // The full name is trimmed and upper-cased, Vietnamese letters included.
            Assert.Equal("TRẦN THỊ BÌNH", added.FullName);

            added.Email = "binh@telranor.vn";
            Assert.Equal("binh@telranor.vn", Grid<EmployeeViewModel>(Permission().EditModesUpdatePartial(added, true)).Single(x => x.ID == added.ID).Email);

            // Delete deactivates: the employee leaves the active grid and shows in the inactive
            // one until ActiveData restores it, and RemoveData then deletes the row.
            Assert.DoesNotContain(Grid<EmployeeViewModel>(Permission().EditModesDeletePartial(added, true)), x => x.ID == added.ID);
            Assert.Contains(Grid<EmployeeViewModel>(Permission().GridEmployeePartial(false)), x => x.ID == added.ID);
            Assert.Contains(Grid<EmployeeViewModel>(Permission().ActiveData(added.ID, true)), x => x.ID == added.ID);

            Assert.DoesNotContain(Grid<EmployeeViewModel>(Permission().RemoveData(added.ID, true)), x => x.ID == added.ID);
            using (var db = app.Db()) Assert.Null(db.Employees.Find(added.ID));
        }

        [Fact]
        public void An_employee_with_an_existing_code_or_full_name_and_birthday_is_refused()
        {
            // A taken code is refused; so is a matching full name with birthday, matched although
            // the stored name is upper case, and the date is shown day first.
            Assert.Equal("Đã tồn tại mã: GV01", Error(Permission().EditModesAddNewPartial(new EmployeeViewModel { Code = "GV01", FullName = "Khác", BirthDay = new DateTime(1990, 1, 1) }, true)));
            Assert.Equal("Đã tồn tại thông tin này: Nguyễn Văn An - 04/03/1995", Error(Permission().EditModesAddNewPartial(new EmployeeViewModel { Code = "GV09", FullName = "Nguyễn Văn An", BirthDay = new DateTime(1995, 3, 4) }, true)));
            // Updating employee 2 to the admin's code is refused, and the count stays at the admin
            // plus the seeded employee.
            Assert.Equal("Đã tồn tại mã này: ADMIN", Error(Permission().EditModesUpdatePartial(new EmployeeViewModel { ID = 2, Code = "ADMIN", FullName = "Nguyễn Văn An", BirthDay = new DateTime(1995, 3, 4) }, true)));
            using (var db = app.Db()) Assert.Equal(2, db.Employees.Count());
        }

        [Fact]
        public void Roles_are_added_edited_and_deleted_and_duplicates_are_refused()
        {
            // Role name and description must each be unique.
            var role = Grid<ApplicationRoleViewModel>(Permission().EditModesAddNewApplicationRolePartial(new ApplicationRoleViewModel { Name = "ViewReport", Description = "Xem báo cáo" })).Single(x => x.Name == "ViewReport");
            Assert.Equal("Đã tồn tại tên quyền: ViewReport", Error(Permission().EditModesAddNewApplicationRolePartial(new ApplicationRoleViewModel { Name = "ViewReport", Description = "Khác" })));
            Assert.Equal("Đã tồn tại mô tả: Xem báo cáo", Error(Permission().EditModesAddNewApplicationRolePartial(new ApplicationRoleViewModel { Name = "Other", Description = "Xem báo cáo" })));

            role.Description = "Xem các báo cáo";
            Assert.Contains(Grid<ApplicationRoleViewModel>(Permission().EditModesUpdateApplicationRolePartial(role)), x => x.Id == role.Id && x.Description == "Xem các báo cáo");
            // Renaming a role to another role's name is refused.
            Assert.Equal("Đã tồn tại tên quyền: RemoveLevel", Error(Permission().EditModesUpdateApplicationRolePartial(new ApplicationRoleViewModel { Id = role.Id, Name = "RemoveLevel", Description = "x" })));

            // After the delete, the six seeded roles remain.
            Assert.Equal(6, Grid<ApplicationRoleViewModel>(Permission().EditModesDeleteApplicationRolePartial(role)).Count);
        }

        [Fact]
        public void A_group_is_added_with_its_roles_and_menus_which_are_preselected_then_edited_and_deleted()
        {
            var id = AddGroup("Giáo viên", TeacherRole);
            Assert.Equal("Đã tồn tại tên nhóm quyền: Giáo viên", Error(Permission().AddDataApplicationGroup("Giáo viên", new[] { TeacherRole }, new[] { 1 })));

            // These return what the edit form preselects: the roles and menus stored with the
            // group.
            var roles = (IEnumerable<ApplicationRoleViewModel>)((JsonResult)Permission().GetListRoleByGroupId(id)).Data;
            var menus = (IEnumerable<MenuViewModel>)((JsonResult)Permission().GetListMenuByGroupId(id)).Data;
            Assert.Equal(new[] { "ActiveLevel" }, roles.Select(x => x.Name));
            Assert.Equal(new[] { 1, 3 }, menus.Select(x => x.ID).OrderBy(x => x));

            // Editing replaces both lists rather than adding to them; Wait blocks on the async
            // action.
            Permission().EditDataApplicationGroup(id, "Giáo viên chủ nhiệm", new[] { OtherRole }, new[] { 2 }).Wait();
            Assert.Equal(new[] { "RemoveLevel" }, ((IEnumerable<ApplicationRoleViewModel>)((JsonResult)Permission().GetListRoleByGroupId(id)).Data).Select(x => x.Name));
            Assert.Equal(new[] { 2 }, ((IEnumerable<MenuViewModel>)((JsonResult)Permission().GetListMenuByGroupId(id)).Data).Select(x => x.ID));

            // Remove returns the groups left, here only the seeded one, and the group's role and
            // menu links are gone.
            Assert.Equal(new[] { "Quản trị" }, Grid<ApplicationGroupViewModel>(Permission().RemoveDataApplicationGroup(id)).Select(x => x.Name));
            using (var db = app.Db()) Assert.False(db.ApplicationRoleGroups.Any(x => x.GroupId == id) || db.ApplicationGroupMenus.Any(x => x.GroupId == id));
        }

        [Fact]
        public async Task Editing_a_group_replaces_its_roles_in_its_users_and_keeps_those_of_their_other_groups()
        {
            var id = AddGroup("Giáo viên", TeacherRole);
            var other = AddGroup("Tổ trưởng", "r0000005-0000-0000-0000-000000000000"); // DeactiveLevel
            // The account belongs to both groups, so it holds the union of their roles.
            await Permission().AddDataApplicationUser("giaovien", 2, 1, new[] { id, other }, null, null, null);
            Assert.Equal(new[] { "ActiveLevel", "DeactiveLevel" }, RolesOf("giaovien"));

            // After the edit the user loses ActiveLevel, gains the two new roles and keeps
            // DeactiveLevel from the other group, while the admin's six roles stay untouched.
            await Permission().EditDataApplicationGroup(id, "Giáo viên", new[] { OtherRole, "r0000001-0000-0000-0000-000000000000" }, new[] { 1 });

            Assert.Equal(new[] { "ActiveMenuGroup", "DeactiveLevel", "RemoveLevel" }, RolesOf("giaovien"));
            Assert.Equal(6, RolesOf("admin").Count);
        }

        [Fact]
        public async Task A_user_account_is_created_edited_reset_locked_unlocked_and_deleted()
        {
            var group = AddGroup("Giáo viên", TeacherRole);
            Assert.Equal(new[] { 1 }, Grid<TELRANOR.Model.Models.Course>(Permission().DropDownEditCoursePartial(new List<int> { 1 })).Select(x => x.ID));

            var json = TestApp.Json(await Permission().AddDataApplicationUser("giaovien", 2, 1, new[] { group }, new[] { 1 }, new[] { 1 }, new[] { 1 }));
            // The generated password is the last space-separated word of the message.
            var password = ((string)json["Message"]).Split(' ').Last();
            Assert.Equal("Tạo tài khoản thành công, mật khẩu: " + password, (string)json["Message"]);
            // A second account for the same employee is refused because of the employee's email.
            Assert.Equal("Đã tồn tại email: an@telranor.vn", (string)TestApp.Json(await Permission().AddDataApplicationUser("other", 2, 1, new[] { group }, null, null, null))["Message"]);
            var user = Grid<ApplicationUserViewModel>(Permission().GridApplicationUserPartial()).Single(x => x.UserName == "giaovien");
            Assert.Equal(new[] { 1 }, ((List<TELRANOR.Model.Models.Grade>)((JsonResult)Permission().GetListGradeByUserId(user.Id)).Data).Select(x => x.ID));

            // SignIn answers with lower-case keys: a wrong password gives -1 and the generated one
            // 0, and MenuGlobal then holds the URLs of the group's menus 1 and 3.
            Assert.Equal(-1, (int)TestApp.Json(await SignIn("giaovien", "1"))["status"]);
            Assert.Equal(0, (int)TestApp.Json(await SignIn("giaovien", password))["status"]);
            Assert.Equal(new[] { "/Permission/Index", "/Level/Index" }, SessionHelper.MenuGlobal.Select(x => x.Url));

            // Moving the account into the seeded group 1 gives it all six roles, while an unknown
            // user ID gets Status -1.
            json = TestApp.Json(await Permission().EditDataApplicationUser(user.Id, "an.nguyen", 2, 1, new[] { 1 }, new[] { 2 }, null, null));
            Assert.Equal("Cập nhật thành công", (string)json["Message"]);
            Assert.Equal(-1, (int)TestApp.Json(await Permission().EditDataApplicationUser("nope", "an.nguyen", 2, 1, new[] { 1 }, null, null, null))["Status"]);
            Assert.Equal(6, RolesOf("an.nguyen").Count);
            // The edit replaced the grade groups with group 2 and left the account with no
            // courses.
            Assert.Equal(new[] { 2 }, ((List<TELRANOR.Model.Models.GradeGroup>)((JsonResult)Permission().GetListGradeGroupByUserId(user.Id)).Data).Select(x => x.ID));
            Assert.Empty((List<TELRANOR.Model.Models.Course>)((JsonResult)Permission().GetListCourseByUserId(user.Id)).Data);

            using (var db = app.Db())
            {
                // With the hash cleared, the reset is shown to work on an account without a
                // password.
                db.Users.Single(x => x.Id == user.Id).PasswordHash = null;
                db.SaveChanges();
            }
            json = TestApp.Json(await Permission().ResetPasswordApplicationUser(user.Id));
            Assert.Equal(0, (int)json["Status"]);
            password = ((string)json["Message"]).Split(' ').Last();
            Assert.Equal(0, (int)TestApp.Json(await SignIn("an.nguyen", password))["status"]);

            // Locking with 1 and unlocking with 0 both succeed, and the unlocked account signs in
            // again.
            Assert.Equal(0, (int)TestApp.Json(await Permission().UpdateStatusApplicationUser(user.Id, 1))["Status"]);
            Assert.Equal(0, (int)TestApp.Json(await Permission().UpdateStatusApplicationUser(user.Id, 0))["Status"]);
            Assert.Equal(0, (int)TestApp.Json(await SignIn("an.nguyen", password))["status"]);

            // After removal, sign-in reports the account as unknown, and its group and grade-group
            // links are deleted.
            Assert.Equal("Xóa tài khoản thành công", (string)TestApp.Json(await Permission().RemoveDataApplicationUser(user.Id))["Message"]);
            Assert.Equal("Tài khoản không tồn tại", (string)TestApp.Json(await SignIn("an.nguyen", password))["message"]);
            using (var db = app.Db()) Assert.False(db.ApplicationUserGroups.Any(x => x.UserId == user.Id) || db.UserGradeGroups.Any(x => x.UserId == user.Id));
        }

        [Fact]
        public async Task A_group_without_roles_or_menus_and_an_account_without_user_name_or_group_are_saved_with_none()
        {
            // Null roles and menus are saved as none, without an error.
            Assert.Null(Error(Permission().AddDataApplicationGroup("Khách", null, null)));
            int id;
            using (var db = app.Db()) id = db.ApplicationGroups.Single(x => x.Name == "Khách").ID;
            Assert.Null(Error(await Permission().EditDataApplicationGroup(id, "Khách mời", null, null)));

            // With a null user name the account takes the employee's email as its user name, and
            // editing with a null name succeeds as well.
            Assert.Equal(0, (int)TestApp.Json(await Permission().AddDataApplicationUser(null, 2, 1, null, null, null, null))["Status"]);
            var user = Grid<ApplicationUserViewModel>(Permission().GridApplicationUserPartial()).Single(x => x.UserName == "an@telranor.vn");
            Assert.Equal(0, (int)TestApp.Json(await Permission().EditDataApplicationUser(user.Id, null, 2, 1, null, null, null, null))["Status"]);
        }
    }
}
