/*
 * Exercises AccountController's sign-in and sign-out against a new TestApp per test, since xUnit
 * builds a fresh instance and disposes it after each test. Each test builds a request, calls the
 * action directly, then checks the JSON result, SessionHelper, cookies and the database. Sign-in
 * answers carry status 0 on success and -1 on refusal, each with a message.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using TELRANOR.Web;
using TELRANOR.Web.Controllers;
using TELRANOR.Web.Model;
using Xunit;

namespace TELRANOR.Tests
{
    public class AccountTests : IDisposable
    {
        private readonly TestApp app = new TestApp();

        public void Dispose()
        {
            app.Dispose();
        }

        /// <summary>
        /// Calls NewRequest first so the controller is created for a request to the sign-in URL;
        /// the caller awaits the returned task.
        /// </summary>
        private Task<ActionResult> SignIn(string user, string password)
        {
            app.NewRequest("http://localhost/Account/SignIn");
            return app.Controller<AccountController>().SignIn(user, password);
        }

        [Fact]
        public async Task SignIn_fills_the_session_binds_the_device_and_signs_the_user_in()
        {
            var json = TestApp.Json(await SignIn(TestApp.AdminUser, TestApp.AdminPassword));

            Assert.Equal(0, (int)json["status"]);
            Assert.Equal("Đăng nhập thành công", (string)json["message"]);
            Assert.Equal("QUẢN TRỊ HỆ THỐNG", SessionHelper.Information.FullName);
            Assert.Contains(SessionHelper.MenuGlobal, x => x.Url == "/Permission/Index");
            Assert.Contains(SessionHelper.MenuGroupGlobal, x => x.Name == "Hệ thống");
            Assert.True(app.Context.User.Identity.IsAuthenticated);
            Assert.Contains(app.Context.Response.Cookies.AllKeys, x => x.StartsWith(".AspNet.ApplicationCookie"));
            using (var db = app.Db())
            {
                // The first sign-in stores this machine's name, trimmed and lowercased, in
                // employee 1's ApproveBy. Later sign-ins are compared against it.
                Assert.Equal(Environment.MachineName.Trim().ToLower(), db.Employees.Single(x => x.ID == 1).ApproveBy);
                Assert.False(string.IsNullOrEmpty(db.Users.Single(x => x.UserName == "admin").PasswordHash));
            }

            // the same device signs in again
            Assert.Equal(0, (int)TestApp.Json(await SignIn(TestApp.AdminUser, TestApp.AdminPassword))["status"]);
        }

        [Fact]
        public async Task SignIn_from_another_device_is_refused()
        {
            using (var db = app.Db())
            {
                // Storing any other name in ApproveBy makes this machine a second device, which is
                // refused with status -1.
                db.Employees.Single(x => x.ID == 1).ApproveBy = "another-machine";
                db.SaveChanges();
            }

            var json = TestApp.Json(await SignIn(TestApp.AdminUser, TestApp.AdminPassword));

            Assert.Equal(-1, (int)json["status"]);
            Assert.Equal("Mỗi tài khoản chỉ sử dụng trên 1 thiết bị", (string)json["message"]);
        }

        [Fact]
        public async Task SignIn_refuses_unknown_users_and_wrong_passwords_keeping_the_sessions_and_locks_after_five_failures()
        {
            // Reads the admin's SecurityStamp through a new context each time, so the comparison
            // sees the saved value rather than a cached entity.
            Func<string> stamp = () => { using (var db = app.Db()) return db.Users.Single(x => x.UserName == TestApp.AdminUser).SecurityStamp; };
            var before = stamp();
            Assert.Equal("Tài khoản không tồn tại", (string)TestApp.Json(await SignIn("nobody", "x"))["message"]);
            // Four wrong passwords each get the wrong-credentials message. The unknown user is not
            // counted, since the fifth wrong password is the one that locks.
            for (var i = 0; i < 4; i++)
                Assert.Equal("Tài khoản hoặc mật khẩu chưa đúng", (string)TestApp.Json(await SignIn(TestApp.AdminUser, "wrong"))["message"]);
            Assert.Equal(before, stamp());

            Assert.Equal("Tài khoản đã bị khóa. Vui lòng liên hệ TELRANOR Việt Nam", (string)TestApp.Json(await SignIn(TestApp.AdminUser, "wrong"))["message"]);
            // Once the account is locked, even the right password is refused.
            Assert.Equal(-1, (int)TestApp.Json(await SignIn(TestApp.AdminUser, TestApp.AdminPassword))["status"]);
        }

        [Fact]
        public async Task SignOut_clears_the_session_and_the_course_cookie()
        {
            await SignIn(TestApp.AdminUser, TestApp.AdminPassword);
            app.NewRequest("http://localhost/Account/SignOut");
            // The Course cookie is placed on the incoming request, so the test can see SignOut
            // send it back already expired.
            app.Context.Request.Cookies.Set(new System.Web.HttpCookie("Course", "1"));

            var result = await app.Controller<AccountController>().SignOut();

            Assert.Equal("SignIn", ((RedirectToRouteResult)result).RouteValues["action"]);
            Assert.Null(SessionHelper.Information);
            Assert.True(app.Context.Response.Cookies["Course"].Expires < DateTime.Now);
            Assert.False(app.Context.User.Identity.IsAuthenticated);
        }

        [Fact]
        public void Register_returns_the_form()
        {
            var model = new RegisterViewModel { UserName = "a" };
            // Register hands back the form with the very model instance it received.
            var result = (ViewResult)app.Controller<AccountController>().Register(model);
            Assert.Same(model, result.Model);
        }
    }
}
