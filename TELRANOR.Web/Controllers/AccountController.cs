/*
 * Handles account sign-in and sign-out for an MVC app built on ASP.NET Identity and OWIN cookies.
 * A posted name and password go through PasswordSignInAsync. On success, RegiserInformation issues
 * the application cookie, loads the linked employee and fills SessionHelper with employee details,
 * grade groups, courses, grades, menus and menu groups, which SignOut later clears. The JSON
 * replies carry status 0 on success or -1 with a message. When CheckInternetConnection reports no
 * connectivity, sign-in also ties the employee to one machine name stored in ApproveBy.
 */
using TELRANOR.Model.Models;
using TELRANOR.Service;
using TELRANOR.Web.App_Start;
using TELRANOR.Web.Model;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

using AutoMapper;

namespace TELRANOR.Web.Controllers
{
    /// <summary>
    /// Inherits BaseController, but the actions here build their own JSON error replies instead of
    /// calling SafeExecute.
    /// </summary>
    public class AccountController : BaseController
    {
        /// <summary>
        /// Backing fields for the two manager properties; when a field is null, its getter reads
        /// the manager from the request's OWIN context instead.
        /// </summary>
        private ApplicationSignInManager _signInManager;
        private ApplicationUserManager _userManager;
        private IMenuService _menuService;
        private IMenuGroupService _menuGroupService;
        private IApplicationGroupService _applicationGroupService;
        private IEmployeeService _employeeService;
        private ICourseService _courseService;
        private IGradeGroupService _gradeGroupService;
        private IGradeService _gradeService;
        private readonly IMapper _mapper;

        /// <summary>
        /// Receives its services by injection; the managers go through the private property
        /// setters, so the getters return these instances rather than the OWIN ones.
        /// </summary>
        public AccountController(ApplicationUserManager userManager, ApplicationSignInManager signInManager, IMenuService menuService,
            IMenuGroupService menuGroupService, IApplicationGroupService applicationGroupService, IEmployeeService employeeService,
            ICourseService courseService, IGradeGroupService gradeGroupService, IGradeService gradeService, IMapper mapper)
        {
            this.UserManager = userManager;
            this.SignInManager = signInManager;
            _menuService = menuService;
            _menuGroupService = menuGroupService;
            _applicationGroupService = applicationGroupService;
            _employeeService = employeeService;
            _courseService = courseService;
            _gradeGroupService = gradeGroupService;
            _gradeService = gradeService;
            _mapper = mapper;
        }
        public ApplicationSignInManager SignInManager
        {
            get
            {
                return this._signInManager ?? HttpContext.GetOwinContext().Get<ApplicationSignInManager>();
            }
            private set
            {
                this._signInManager = value;
            }
        }

        public ApplicationUserManager UserManager
        {
            get
            {
                return this._userManager ?? HttpContext.GetOwinContext().GetUserManager<ApplicationUserManager>();
            }
            private set
            {
                this._userManager = value;
            }
        }

        [AllowAnonymous]
        public ActionResult SignIn()
        {
            return View();
        }
        /// <summary>
        /// Returns JSON rather than a view so the sign-in page can read status and message; only
        /// names found by FindByNameAsync reach the password check.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> SignIn(string username, string password)
        {
            // The lookup uses the name as given, while the password check below and
            // RegiserInformation trim it.
            var user = await _userManager.FindByNameAsync(username);
            if (user != null)
            {
                // With shouldLockout true, failed passwords count toward the user manager's
                // lockout rules, which is how the LockedOut case arises; the sign-in cookie is not
                // persistent.
                var result = await SignInManager.PasswordSignInAsync(username.Trim(), password, false, shouldLockout: true);
                switch (result)
                {
                    case SignInStatus.Success:
                        // Renews the security stamp before the session is built, as SignOut also
                        // does.
                        await UserManager.UpdateSecurityStampAsync(user.Id);
                        return RegiserInformation(username);
                    case SignInStatus.LockedOut:
                        return Json(new
                        {
                            status = -1,
                            message = "Tài khoản đã bị khóa. Vui lòng liên hệ TELRANOR Việt Nam"
                        }, JsonRequestBehavior.AllowGet);
                    case SignInStatus.Failure:
                        return Json(new
                        {
                            status = -1,
                            message = "Tài khoản hoặc mật khẩu chưa đúng"
                        }, JsonRequestBehavior.AllowGet);
                    // Covers the remaining statuses, such as RequiresVerification, with a generic
                    // refusal.
                    default:
                        return Json(new
                        {
                            status = -1,
                            message = "Đăng nhập không hợp lệ. Vui lòng liên hệ TELRANOR Việt Nam"
                        }, JsonRequestBehavior.AllowGet);
                }
            }
            return Json(new
            {
                status = -1,
                message = "Tài khoản không tồn tại"
            }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Builds the signed-in session for a user whose password was already accepted: it replaces
        /// any external cookie with a non-persistent application cookie, then loads the employee
        /// and related data into SessionHelper. Returns status 0 only when all of this succeeds; a
        /// failure after the cookie was issued signs out again and clears the session entries.
        /// </summary>
        private ActionResult RegiserInformation(string username)
        {
            // Becomes true once the cookie is issued, so the failure paths know whether they must
            // sign out.
            bool isSuccess = false;
            try
            {
                var user = _userManager.FindByName(username.Trim());
                if (user != null)
                {
                    user.PasswordHash = "";
                    var authenticationManager = HttpContext.GetOwinContext().Authentication;
                    // Drops any external login cookie before issuing the application cookie built
                    // from the user's identity.
                    authenticationManager.SignOut(DefaultAuthenticationTypes.ExternalCookie);
                    var userIdentity = _userManager.CreateIdentity(user, DefaultAuthenticationTypes.ApplicationCookie);
                    authenticationManager.SignIn(new AuthenticationProperties { IsPersistent = false }, userIdentity);
                    isSuccess = true;
                    // The user must map to an employee record through EmployeeId; without one, the
                    // sign-in is undone in the else branch below.
                    var data = _employeeService.GetById(user.EmployeeId);
                    if (data != null)
                    {
                        #region Check internet
                        // Device binding applies only when CheckInternetConnection reports no
                        // connectivity; with a connection, this whole region is skipped.
                        if (!CheckInternetConnection())
                        {
                            // Environment.MachineName is the name of the machine running this
                            // code; both sides are trimmed and lowercased, so a stored pc-01
                            // matches a machine name of PC-01.
                            var nameDevice = Environment.MachineName;
                            if (data.ApproveBy != null && data.ApproveBy.Length > 0)
                            {
                                if (nameDevice.Trim().ToLower() != data.ApproveBy.Trim().ToLower())
                                {
                                    HttpContext.GetOwinContext().Authentication.SignOut();
                                    return Json(new { status = -1, message = "Mỗi tài khoản chỉ sử dụng trên 1 thiết bị" }, JsonRequestBehavior.AllowGet);
                                }
                            }
                            else
                            {
                                // On a first sign-in with no device stored, records this machine's
                                // name and the update time; if saving fails, the cookie is
                                // revoked.
                                data.ApproveBy = nameDevice.Trim().ToLower();
                                data.UpdateDate = DateTime.Now;
                                var result = _employeeService.Update(data);
                                if (!result.Status)
                                {
                                    HttpContext.GetOwinContext().Authentication.SignOut();
                                    return Json(new { status = -1, message = "Chưa cập nhật thành công tên thiết bị: " + nameDevice.Trim().ToLower() }, JsonRequestBehavior.AllowGet);
                                }
                            }
                        }
                        #endregion

                        // Grade groups, courses and grades are each looked up by user id and
                        // mapped to view models for the session.
                        var gradeGroups = _gradeGroupService.GetListGradeGroupUserId(user.Id);
                        var gradeGroupView = _mapper.Map<IEnumerable<GradeGroup>, IEnumerable<Models.GradeGroupViewModel>>(gradeGroups);
                        var courses = _courseService.GetListCourseByUserId(user.Id);
                        var courseView = _mapper.Map<IEnumerable<Course>, IEnumerable<Models.CourseViewModel>>(courses);
                        // Sets a default Course cookie to the first course's ID for 8 hours, only
                        // when the user has courses and the request carries no Course cookie yet,
                        // so an existing choice is kept.
                        if (courseView.Count() > 0 && System.Web.HttpContext.Current.Request.Cookies["Course"] == null)
                        {
                            var course = new HttpCookie("Course", courseView.ToList()[0].ID.ToString());
                            course.Expires = System.DateTime.Now.AddHours(8);
                            Response.Cookies.Add(course);
                        }
                        var grades = _gradeService.GetListGradeUserId(user.Id);
                        var gradeView = _mapper.Map<IEnumerable<Grade>, IEnumerable<Models.GradeViewModel>>(grades);
                        // With no groups, the id list stays empty and the menu query receives an
                        // empty list.
                        var groups = _applicationGroupService.GetListGroupByUserId(user.Id);
                        var groupIds = new List<int>();
                        if (groups.Count() > 0)
                        {
                            groupIds = groups.Select(x => x.ID).ToList();
                        }
                        var menus = _menuService.GetListMenuByListGroupId(groupIds);
                        var menuViews = _mapper.Map<IEnumerable<Menu>, IEnumerable<Models.MenuViewModel>>(menus);
                        var menuGroups = new List<MenuGroup>();
                        // Menu groups come from the menus themselves and are de-duplicated, so a
                        // user with no menus gets an empty group list.
                        if (menuViews.Count() > 0)
                        {
                            menuGroups = menus.Select(x => x.MenuGroup).Distinct().ToList();
                        }
                        var menuGroupView = _mapper.Map<List<MenuGroup>, List<Models.MenuGroupViewModel>>(menuGroups);
                        // The area value goes back to the client together with the success status.
                        var res = new
                        {
                            status = 0,
                            message = "Đăng nhập thành công",
                            area = "soangiaoan"
                        };
                        // SessionHelper holds the employee summary and menus, which SignOut and
                        // the failure paths reset to null.
                        SessionHelper.Information = new EmployeeGlobal
                        {
                            ID = data.ID,
                            Code = data.Code,
                            FullName = data.FullName,
                            Male = data.Male,
                            BirthDay = data.BirthDay,
                            PhoneNumber = data.PhoneNumber,
                            Email = data.Email,
                            EditorLink = data.EditorLink,
                            GradeGroups = gradeGroupView.ToList(),
                            Courses = courseView.ToList(),
                            Grades = gradeView.ToList()
                        };
                        SessionHelper.MenuGlobal = menuViews.ToList();
                        SessionHelper.MenuGroupGlobal = menuGroupView;
                        return Json(res, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        // isSuccess is already true here because the cookie was issued above.
                        if (isSuccess)
                        {
                            HttpContext.GetOwinContext().Authentication.SignOut();
                            SessionHelper.MenuGlobal = null;
                            SessionHelper.MenuGroupGlobal = null;
                            SessionHelper.Information = null;
                        }
                        return Json(new { status = -1, message = "Thông tin tài khoản không tồn tại" }, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    return Json(new { status = -1, message = "Tài khoản không tồn tại" }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a service or the mapper, is reported by its
                // message; the session is undone only if the cookie was already issued.
                if (isSuccess)
                {
                    HttpContext.GetOwinContext().Authentication.SignOut();
                    SessionHelper.MenuGlobal = null;
                    SessionHelper.MenuGroupGlobal = null;
                    SessionHelper.Information = null;
                }
                return Json(new { status = -1, message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }
        [AllowAnonymous]
        public ActionResult Register()
        {
            return View();
        }

        [HttpPost]
        [AllowAnonymous]
        [ValidateAntiForgeryToken]
        public ActionResult Register(RegisterViewModel model)
        {
            if (ModelState.IsValid)
            {
            }

            return View(model);
        }

        /// <summary>
        /// Renews the current user's security stamp, ends the cookie sign-in, clears the
        /// SessionHelper entries and expires the Course cookie, then redirects to SignIn.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> SignOut()
        {
            await UserManager.UpdateSecurityStampAsync(User.Identity.GetUserId());
            HttpContext.GetOwinContext().Authentication.SignOut();
            SessionHelper.MenuGlobal = null;
            SessionHelper.MenuGroupGlobal = null;
            SessionHelper.Information = null;
            // A cookie dated one day in the past makes the browser delete the Course cookie.
            if (System.Web.HttpContext.Current.Request.Cookies["Course"] != null)
            {
                var courseCookie = new HttpCookie("Course");
                courseCookie.Expires = System.DateTime.Now.AddDays(-1);
                Response.Cookies.Add(courseCookie);
            }
            return RedirectToAction("SignIn", "Account");
        }
        public bool CheckInternetConnection()
        {
            try
            {
                using (var client = new WebClient())
                {
                    using (client.OpenRead("http://www.google.com"))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
