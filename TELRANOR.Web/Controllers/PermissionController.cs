/*
 * Serves the permission administration screen with grid partials and JSON endpoints for employees,
 * roles, permission groups and login accounts. Employee, role and group actions make one change
 * through an injected service and put any failure text into ViewData["EditError"]. They then
 * re-render the matching grid, so the grid is both the result and the error channel. Account
 * actions go through the Identity user manager and answer with a JSON object whose Status is 0 on
 * success and -1 otherwise. Group membership drives Identity roles: when a group's roles or a
 * user's groups change, the roles held in Identity are rebuilt from the groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AutoMapper;
using TELRANOR.Model.Models;
using TELRANOR.Service;
using TELRANOR.Web.Infrastructure.Extensions;
using TELRANOR.Web.Models;
using TELRANOR.Web.App_Start;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using System.Collections;


namespace TELRANOR.Web.Controllers
{
    /// <summary>
    /// Holds no state of its own beyond the injected services. Each action builds its answer from
    /// fresh service queries, so a grid always shows what the services hold right after the change
    /// it just attempted.
    /// </summary>
    public class PermissionController : Controller
    {
        /// <summary>
        /// Employee source for lookups by id, code, name plus birthday, and active flag. It also
        /// supplies the email and phone number that are copied onto new and edited accounts, so
        /// account contact data always follows the linked employee.
        /// </summary>
        private IEmployeeService _employeeService;
        /// <summary>
        /// Role store and writer of role-to-group links. Its Save is called right after
        /// AddRolesToGroup, before any code reads a group's roles back, so the role lookups further
        /// down see the links just written.
        /// </summary>
        private IApplicationRoleService _applicationRoleService;
        /// <summary>
        /// Group store. It holds group rows, user-to-group links and both reverse lookups (groups
        /// of a user, users of a group). The role rebuild in the group and account editors depends
        /// on these lookups.
        /// </summary>
        private IApplicationGroupService _applicationGroupService;
        /// <summary>
        /// Menu store. It offers active menus for the group editor and writes the menu-to-group
        /// links when a group is added or edited, followed by its own Save.
        /// </summary>
        private IMenuService _menuService;
        /// <summary>
        /// Level lookup, used only to fill the level lists shown in the account grid and combobox.
        /// The chosen level id is stored on the account as LevelId.
        /// </summary>
        private ILevelService _levelService;
        /// <summary>
        /// Grade group store. It lists active grade groups, reads the grade groups linked to a
        /// user, and adds or clears those links. Its Add and Clear calls report success as a bool,
        /// which the account actions turn into a -1 reply when false.
        /// </summary>
        private IGradeGroupService _gradeGroupService;
        /// <summary>
        /// Grade store. It filters grades by selected grade groups, reads a user's grades, and adds
        /// or clears them. Like the other scope services, it answers writes with a bool.
        /// </summary>
        private IGradeService _gradeService;
        /// <summary>
        /// Course store. It filters courses by grade groups, reads a user's courses, and adds or
        /// clears them, returning a bool for the write calls.
        /// </summary>
        private ICourseService _courseService;
        /// <summary>
        /// AutoMapper instance that turns domain entities into view models before they reach a view
        /// or a JSON reply. Grade groups, courses and grades skip it and are sent as entities.
        /// </summary>
        private readonly IMapper _mapper;

        /// <summary>
        /// ASP.NET Identity user manager. Every account create, update and delete goes through it,
        /// along with each password, role and lockout change, and it addresses users by their
        /// string Id.
        /// </summary>
        private ApplicationUserManager _userManager;
        
        /// <summary>
        /// Stores each dependency exactly as supplied, with no null checks and no other work. The
        /// parameter order differs from the field order, which matters only to whatever constructs
        /// the controller.
        /// </summary>
        public PermissionController(IEmployeeService employeeService, IApplicationRoleService applicationRoleService, IApplicationGroupService applicationGroupService, IMenuService menuService, ApplicationUserManager userManager, IGradeGroupService gradeGroupService, ILevelService levelService, ICourseService courseService, IGradeService gradeService, IMapper mapper)
        {
            this._userManager = userManager;
            this._applicationRoleService = applicationRoleService;
            this._employeeService = employeeService;
            this._applicationGroupService = applicationGroupService;
            this._menuService = menuService;
            this._levelService = levelService;
            this._gradeGroupService = gradeGroupService;
            this._gradeService = gradeService;
            this._courseService = courseService;
            this._mapper = mapper;
        }
        // GET: Permission
        [Session]
        [Authorize]
        public ActionResult Index()
        {
            // Full page action behind the Session and Authorize filters. It passes no model,
            // because the grids and dropdowns are fetched later through the partial actions below.
            // It only sets ViewBag.Menu to the page key for the shared view.
            ViewBag.Menu = "Permission";
            return View();
        }

        #region "Employee"
        
        /// <summary>
        /// Reloads the employees whose Active flag equals active and renders the employee grid.
        /// Every employee action ends by calling this, so the client always receives a fresh grid,
        /// carrying ViewData["EditError"] when the change failed. Callers pass their own active
        /// flag through unchanged, so the grid keeps listing the same active or inactive set it
        /// came from.
        /// </summary>
        public ActionResult GridEmployeePartial(bool active)
        {
            var userEmployee = _employeeService.GetAllByActive(active);
            var employeeVm = _mapper.Map<IEnumerable<Employee>, IEnumerable<EmployeeViewModel>>(userEmployee);
            return PartialView("GridEmployeePartial", employeeVm);
        }

        /// <summary>
        /// Creates an employee after two uniqueness checks, one on code and one on full name plus
        /// birthday. A null or empty code is turned into an empty string, so GetByCode never
        /// receives null. Both lookups run before either result is inspected. Every outcome,
        /// whether an invalid model, a clash, a service refusal or an exception, ends in the same
        /// grid re-render, with only the error text differing.
        /// </summary>
        public ActionResult EditModesAddNewPartial(EmployeeViewModel employeeViewModel, bool active)
        {
            // Model binding errors stop the add before any lookup is made. The grid is returned
            // with a generic message instead of per-field errors.
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridEmployeePartial(active);
            }
            try
            {
                string code = "";
                if(employeeViewModel.Code != null && employeeViewModel.Code.Length > 0)
                {
                    code = employeeViewModel.Code;
                }
                
                var userEmployeeByCode = _employeeService.GetByCode(code);

                var userEmployeeByFullNameBirthday = _employeeService.GetByFullNameAndBirthday(employeeViewModel.FullName, employeeViewModel.BirthDay);
                // The name-plus-birthday clash is checked before the code clash. When a posted
                // employee collides on both, only the name-and-birthday message is shown. The
                // birthday is formatted dd/MM/yyyy for the message.
                if (userEmployeeByFullNameBirthday != null)
                {
                    ViewData["EditError"] = "Đã tồn tại thông tin này: " + employeeViewModel.FullName + " - " + employeeViewModel.BirthDay.ToString("dd/MM/yyyy");
                    return GridEmployeePartial(active);
                }
                else if (userEmployeeByCode != null)
                {
                    ViewData["EditError"] = "Đã tồn tại mã: " + employeeViewModel.Code;
                    return GridEmployeePartial(active);
                }
                else
                {
                    // UpdateEmployee copies the posted fields onto a new entity. The name is then
                    // upper-cased and trimmed, so stored names share one form: "  an  " becomes
                    // "AN". A null FullName throws at ToUpper, and the catch below reports it.
                    var userEmployee = new Employee();
                    userEmployee.UpdateEmployee(employeeViewModel);
                    userEmployee.FullName = userEmployee.FullName.ToUpper().Trim();
                    userEmployee.CreateDate = DateTime.Now;
                    userEmployee.CreateBy = User.Identity.Name;
                    // New employees always start active, whatever the posted model carries. The
                    // creation audit fields take the server clock and the signed-in user name, not
                    // values from the request.
                    userEmployee.Active = true;
                    // Add returns a result object rather than throwing on refusal. When Status is
                    // false, its Notication text becomes the grid error, and the grid is
                    // re-rendered either way.
                    var rs = _employeeService.Add(userEmployee);
                    if (rs.Status)
                    {
                        return GridEmployeePartial(active);
                    }
                    else
                    {
                        ViewData["EditError"] = rs.Notication;
                        return GridEmployeePartial(active);
                    }    
                }
               

            }
            catch (Exception ex)
            {
                // Any exception, including one from a lookup or from ToUpper on a null name, is
                // shown as its message. It is not propagated, so the client always gets a grid
                // back.
                ViewData["EditError"] = ex.Message;
                return GridEmployeePartial(active);
            }
        }
        /// <summary>
        /// Updates an existing employee. The same two uniqueness lookups are repeated, but a match
        /// on the employee's own ID is ignored, so saving an unchanged code or name passes. Here
        /// the code clash is checked before the name clash, the reverse of the add action. A
        /// missing employee produces the not-found message instead of an exception.
        /// </summary>
        public ActionResult EditModesUpdatePartial(EmployeeViewModel employeeViewModel, bool active)
        {
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridEmployeePartial(active);
            }
            try
            {
                var employee = _employeeService.GetById(employeeViewModel.ID);
                if (employee != null)
                {
                    string code = "";
                    if (employeeViewModel.Code != null && employeeViewModel.Code.Length > 0)
                    {
                        code = employeeViewModel.Code;
                    }

                    var userEmployeeByCode = _employeeService.GetByCode(code);

                    var userEmployeeByFullNameBirthday = _employeeService.GetByFullNameAndBirthday(employeeViewModel.FullName, employeeViewModel.BirthDay);
                    // Example: editing the employee with ID 5 while keeping its code passes,
                    // because the match is ID 5 itself. Posting a code that belongs to ID 7 is
                    // rejected with the duplicate-code message.
                    if (userEmployeeByCode != null && userEmployeeByCode.ID != employee.ID)
                    {
                        ViewData["EditError"] = "Đã tồn tại mã này: " + employeeViewModel.Code;
                        return GridEmployeePartial(active);
                    }
                    if (userEmployeeByFullNameBirthday != null && userEmployeeByFullNameBirthday.ID != employee.ID)
                    {
                        ViewData["EditError"] = "Đã tồn tại thông tin này: " + employeeViewModel.FullName + " - " + employeeViewModel.BirthDay.ToString("dd/MM/yyyy");
                        return GridEmployeePartial(active);
                    }
                    // The posted values are written onto the loaded entity only after both checks
                    // pass. A rejected edit therefore leaves the entity unchanged. This action
                    // stamps UpdateDate and UpdateBy itself, then normalises the name the same way
                    // the add action does.
                    employee.UpdateEmployee(employeeViewModel);
                    employee.FullName = employee.FullName.ToUpper().Trim();
                    employee.UpdateDate = DateTime.Now;
                    employee.UpdateBy = User.Identity.Name;
                    // Update reports refusal through Status and Notication, the same way Add does.
                    // The grid is re-rendered on both outcomes.
                    var rs = _employeeService.Update(employee);
                    if (rs.Status)
                    {
                        return GridEmployeePartial(active);
                    }
                    else
                    {
                        ViewData["EditError"] = rs.Notication;
                        return GridEmployeePartial(active);
                    }
                }
                else
                {
                    // Reached when GetById returns null for the posted ID, for example when the
                    // row was removed between loading the grid and saving.
                    ViewData["EditError"] = "Không tồn tại dữ liệu này";
                    return GridEmployeePartial(active);
                }
              
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return GridEmployeePartial(active);
            }
        }

        /// <summary>
        /// Hard delete through the service. EditModesDeletePartial, by contrast, only clears
        /// Active. Failure text comes either from the result's Notication or from an exception's
        /// message, and the grid for the given active set is re-rendered either way.
        /// </summary>
        public ActionResult RemoveData(int id, bool active)
        {
            try
            {
               
                var rs = _employeeService.Delete(id);
                if (rs.Status)
                {
                    return GridEmployeePartial(active);
                }
                else
                {
                    ViewData["EditError"] = rs.Notication;
                    return GridEmployeePartial(active);
                }
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return GridEmployeePartial(active);
            }

        }
        /// <summary>
        /// Reactivates an employee and records who did it and when. If GetById returns null, the
        /// first assignment throws, and the catch turns that exception message into the grid error.
        /// </summary>
        public ActionResult ActiveData(int id, bool active)
        {
            try
            {
                var employee = _employeeService.GetById(id);
                employee.Active = true;
                employee.ActiveDate = DateTime.Now;
                employee.ActiveBy = User.Identity.Name;
                // Reactivation is saved through the same Update call that ordinary edits use, so
                // the service applies the same rules to both.
                var rs = _employeeService.Update(employee);
                if (rs.Status)
                {
                    return GridEmployeePartial(active);
                }
                else
                {
                    ViewData["EditError"] = rs.Notication;
                    return GridEmployeePartial(active);
                }
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return GridEmployeePartial(active);
            }
        }
        /// <summary>
        /// Soft delete used by the grid's delete command. It sets Active to false and stamps the
        /// same ActiveDate and ActiveBy fields that reactivation uses, so those fields hold the
        /// latest change in either direction. There is no ModelState check; only the posted ID is
        /// read, and a missing employee throws into the catch.
        /// </summary>
        public ActionResult EditModesDeletePartial(EmployeeViewModel employeeViewModel, bool active)
        {
            try
            {
                var employee = _employeeService.GetById(employeeViewModel.ID);
                employee.Active = false;
                employee.ActiveDate = DateTime.Now;
                employee.ActiveBy = User.Identity.Name;
                var rs = _employeeService.Update(employee);
                if (rs.Status)
                {
                    return GridEmployeePartial(active);
                }
                else
                {
                    ViewData["EditError"] = rs.Notication;
                    return GridEmployeePartial(active);
                }
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return GridEmployeePartial(active);
            }
            
        }
        #endregion

        #region Quản lý quyền - Role
        /// <summary>
        /// Lists every role without filtering. The role add, update and delete actions all finish
        /// by re-rendering this grid, with ViewData["EditError"] set when something failed.
        /// </summary>
        public ActionResult GridApplicationRolePartial()
        {
           
            var applicationRole = _applicationRoleService.GetAll();
            
            var applicationRoleVm = _mapper.Map<IEnumerable<ApplicationRole>, IEnumerable<ApplicationRoleViewModel>>(applicationRole);
            return PartialView("GridApplicationRolePartial", applicationRoleVm);
        }

        /// <summary>
        /// Adds a role when neither its name nor its description is already used. Both lookups run
        /// first, and a name clash is reported ahead of a description clash. The entity is filled
        /// by UpdateApplicationRole with the mode string "add".
        /// </summary>
        public ActionResult EditModesAddNewApplicationRolePartial(ApplicationRoleViewModel applicationRoleViewModel)
        {
            
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridApplicationRolePartial();
            }
            try
            {
                var roleByName = _applicationRoleService.GetByName(applicationRoleViewModel.Name);

                var roleByDescription = _applicationRoleService.GetByDescription(applicationRoleViewModel.Description);
                // Exact-match lookups by name and by description each return one role or null. Any
                // non-null result blocks the add.
                if (roleByName != null)
                {
                    ViewData["EditError"] = "Đã tồn tại tên quyền: " + applicationRoleViewModel.Name;
                    return GridApplicationRolePartial();
                }
                else if (roleByDescription != null)
                {
                    ViewData["EditError"] = "Đã tồn tại mô tả: " + applicationRoleViewModel.Description;
                    return GridApplicationRolePartial();
                }
                else
                {
                    ApplicationRole applicationRole = new ApplicationRole();
                    applicationRole.UpdateApplicationRole(applicationRoleViewModel,"add");
                    // Role creation goes through the role service, not the Identity role manager,
                    // and its result object is read like the employee results.
                    var rs = _applicationRoleService.Add(applicationRole);
                    if (rs.Status)
                    {
                        return GridApplicationRolePartial();
                    }
                    else
                    {
                        ViewData["EditError"] = rs.Notication;
                        return GridApplicationRolePartial();
                    }
                }

               
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return GridApplicationRolePartial();
            }
        }
        /// <summary>
        /// Updates a role found by the posted string Id. It repeats the name and description checks
        /// but ignores matches on the role being edited. A missing role yields the not-found
        /// message, and every path re-renders the role grid.
        /// </summary>
        public ActionResult EditModesUpdateApplicationRolePartial(ApplicationRoleViewModel applicationRoleViewModel)
        {
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridApplicationRolePartial();
            }
            try
            {
                var applicationRole = _applicationRoleService.GetDetail(applicationRoleViewModel.Id);
                if (applicationRole != null)
                {

                    var roleByName = _applicationRoleService.GetByName(applicationRoleViewModel.Name);

                    var roleByDescription = _applicationRoleService.GetByDescription(applicationRoleViewModel.Description);
                    // Example: renaming role "x" to its own current name passes because the match
                    // has the same Id. Renaming it to the name of a different role is rejected.
                    if (roleByName != null && roleByName.Id != applicationRole.Id)
                    {
                        ViewData["EditError"] = "Đã tồn tại tên quyền: " + applicationRoleViewModel.Name;
                        return GridApplicationRolePartial();
                    }
                    else if (roleByDescription != null && roleByDescription.Id != applicationRole.Id)
                    {
                        ViewData["EditError"] = "Đã tồn tại mô tả: " + applicationRoleViewModel.Description;
                        return GridApplicationRolePartial();
                    }
                    else
                    {
                        // The mode string "update" is passed here, where the add action passes
                        // "add", and the service Update reports the outcome.
                        applicationRole.UpdateApplicationRole(applicationRoleViewModel, "update");
                        var rs = _applicationRoleService.Update(applicationRole);
                        if (rs.Status)
                        {
                            return GridApplicationRolePartial();
                        }
                        else
                        {
                            ViewData["EditError"] = rs.Notication;
                            return GridApplicationRolePartial();
                        }
                    }

                }
                else
                {
                    ViewData["EditError"] = "Không tồn tại dữ liệu này";
                    return GridApplicationRolePartial();
                }
                
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return GridApplicationRolePartial();
            }
        }

        /// <summary>
        /// Deletes by the posted Id with no existence check in the controller. Any refusal by the
        /// service comes back as Status false, with the reason in Notication.
        /// </summary>
        public ActionResult EditModesDeleteApplicationRolePartial(ApplicationRoleViewModel applicationRoleViewModel)
        {
            try
            {
                var rs = _applicationRoleService.Delete(applicationRoleViewModel.Id);
                if (rs.Status)
                {
                    return GridApplicationRolePartial();
                }
                else
                {
                    ViewData["EditError"] = rs.Notication;
                    return GridApplicationRolePartial();
                }
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return GridApplicationRolePartial();
            }
        }
        #endregion

        #region Quản lý nhóm quyền - Group

        /// <summary>
        /// Lists all permission groups. Every group action re-renders this grid, including the ones
        /// that fail before changing anything.
        /// </summary>
        public ActionResult GridApplicationGroupPartial()
        {
            var applicationGroups = _applicationGroupService.GetAll();
            var applicationGroupVm = _mapper.Map<IEnumerable<ApplicationGroup>, IEnumerable<ApplicationGroupViewModel>>(applicationGroups);
            return PartialView("GridApplicationGroupPartial", applicationGroupVm);
        }
        /// <summary>
        /// Feeds the role multi-select in the group editor with every role, mapped to view models.
        /// </summary>
        public ActionResult DropDownEditApplicationRolePartial()
        {
            var applicationRole = _applicationRoleService.GetAll();
            var roleViewModel = _mapper.Map<IEnumerable<ApplicationRole>, IEnumerable<ApplicationRoleViewModel>>(applicationRole);
            return PartialView("DropDownEditApplicationRolePartial", roleViewModel);
        }
        /// <summary>
        /// Returns, as JSON, the roles currently linked to a group, so the editor can preselect
        /// them. JsonRequestBehavior.AllowGet is required because MVC refuses JSON replies to GET
        /// requests by default.
        /// </summary>
        public ActionResult GetListRoleByGroupId(int applicationGroup)
        {
            var roles = _applicationRoleService.GetListRoleByGroupId(applicationGroup);
            var roleViewModel = _mapper.Map<IEnumerable<ApplicationRole>, IEnumerable<ApplicationRoleViewModel>>(roles);
            return Json(roleViewModel, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Only active menus are offered for linking to a group.
        /// </summary>
        public ActionResult DropDownEditMenuPartial()
        {
            var menus = _menuService.GetAllByActive(true);
            var menuViewModel = _mapper.Map<IEnumerable<Menu>, IEnumerable<MenuViewModel>>(menus);
            return PartialView("DropDownEditMenuPartial", menuViewModel);
        }
        /// <summary>
        /// Returns the menus linked to the group as JSON. GET is allowed in the same way as for the
        /// role list.
        /// </summary>
        public ActionResult GetListMenuByGroupId(int applicationGroup)
        {
            var menus = _menuService.GetListMenuByGroupId(applicationGroup);
            var menuViewModel = _mapper.Map<IEnumerable<Menu>, IEnumerable<MenuViewModel>>(menus);
            return Json(menuViewModel, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Creates a group, then its role links, then its menu links. The group is added and saved
        /// first, because its ID is needed to build the link rows. A name clash skips everything.
        /// Null roles or menus are replaced by empty sequences, so both link services are still
        /// called, with empty batches. An exception after the group save leaves the group in place
        /// and only shows the message.
        /// </summary>
        public ActionResult AddDataApplicationGroup(string name, IEnumerable<string> roles, IEnumerable<int> menus)
        {
            // This lookup sits outside the try block. An exception thrown by it is not turned into
            // a grid message.
            if (_applicationGroupService.GetByName(name) != null)
            {
                ViewData["EditError"] = "Đã tồn tại tên nhóm quyền: " + name;
            }
            else
            {
                //Thêm nhóm
                var applicationGroup = new ApplicationGroup();
                applicationGroup.Name = name;
                try
                {
                    // Add returns the entity, and group.ID is read only after Save, so the link
                    // rows below carry the key the store assigned.
                    var group = _applicationGroupService.Add(applicationGroup);
                    _applicationGroupService.Save();

                    //Thêm quyền vào nhóm
                    List<ApplicationRoleGroup> listRoleGroup = new List<ApplicationRoleGroup>();
                    // roles carries role id strings, which become RoleId. menus carries integer
                    // menu ids, which become MenuId.
                    foreach (string role in roles ?? Enumerable.Empty<string>())
                    {
                        listRoleGroup.Add(new ApplicationRoleGroup()
                        {
                            GroupId = group.ID,
                            RoleId = role
                        });
                    }
                    // Each link service receives both the batch and the group ID, then saves on
                    // its own. The role links and menu links are committed in separate saves.
                    _applicationRoleService.AddRolesToGroup(listRoleGroup, group.ID);
                    _applicationRoleService.Save();

                    // Thêm menu vào nhóm

                    List<ApplicationGroupMenu> listMenuGroup = new List<ApplicationGroupMenu>();
                    foreach (int menu in menus ?? Enumerable.Empty<int>())
                    {
                        listMenuGroup.Add(new ApplicationGroupMenu()
                        {
                            GroupId = group.ID,
                            MenuId = menu
                        });
                    }
                    _menuService.AddMenusToGroup(listMenuGroup, group.ID);
                    _menuService.Save();
                }
                catch (Exception ex)
                {
                    ViewData["EditError"] = ex.Message;
                }

               
            }
            return GridApplicationGroupPartial();
        }


        /// <summary>
        /// Renames a group, rewrites its role and menu links, and then brings every member's
        /// Identity roles into line with the new role set. A name used by another group sets the
        /// error and skips the rest. The second condition is the exact complement of the first, so
        /// exactly one of the two blocks runs.
        /// </summary>
        public async Task<ActionResult> EditDataApplicationGroup(int id, string name, IEnumerable<string> roles, IEnumerable<int> menus)
        {
            try
            {
                // A group id that does not exist falls through quietly. No error is set, and the
                // grid is simply re-rendered.
                var dbApplicationGroup = _applicationGroupService.GetDetail(id);
                if(dbApplicationGroup != null)
                {
                    var groupByName = _applicationGroupService.GetByName(name);
                    if(groupByName != null && groupByName.ID != dbApplicationGroup.ID)
                    {
                        ViewData["EditError"] = "Đã tồn tại tên nhóm quyền: " + name;
                    }
                    if(groupByName ==null || (groupByName.ID == dbApplicationGroup.ID && groupByName != null))
                    {
                        ApplicationGroupViewModel applicationGroupViewModel = new ApplicationGroupViewModel()
                        {
                            ID = id,
                            Name =  name
                        };
                        // A view model is built only so that UpdateApplicationGroup can be reused,
                        // and only ID and Name are supplied to it.
                        dbApplicationGroup.UpdateApplicationGroup(applicationGroupViewModel);
                        _applicationGroupService.Update(dbApplicationGroup);
                        _applicationGroupService.Save();

                        //Thêm quyền vào nhóm
                        List<ApplicationRoleGroup> listRoleGroup = new List<ApplicationRoleGroup>();
                        foreach (string role in roles ?? Enumerable.Empty<string>())
                        {
                            listRoleGroup.Add(new ApplicationRoleGroup()
                            {
                                GroupId = dbApplicationGroup.ID,
                                RoleId = role
                            });
                        }
                        // The role links are saved before the group's roles are read back, so that
                        // read sees the new set rather than the old one.
                        _applicationRoleService.AddRolesToGroup(listRoleGroup, dbApplicationGroup.ID);
                        _applicationRoleService.Save();

                        //Role của group sau khi thay đổi
                        var listRole = _applicationRoleService.GetListRoleByGroupId(dbApplicationGroup.ID);

                        //Cập nhật lại quyền
                        var listUserByGroupId = _applicationGroupService.GetListUserByGroupId(dbApplicationGroup.ID);
                        // For each member, every Identity role the user holds is removed,
                        // including roles not granted by any group. Then the union of this group's
                        // new roles and the roles of the user's other groups is added. Example:
                        // group G now has roles A and B, the user is also in group H with B and C,
                        // and was given D directly. After the loop the user holds A, B and C, and
                        // no longer holds D.
                        foreach(ApplicationUser user in listUserByGroupId)
                        {
                            //Xóa hết các role của user đó
                            var listRoleOfUser = await _userManager.GetRolesAsync(user.Id);
                            foreach (string role in listRoleOfUser)
                            {
                                await _userManager.RemoveFromRoleAsync(user.Id, role);
                            }

                            //Thêm các role mới của user đấy
                            string[] listNewRoleOfUser = listRole.Concat(_applicationGroupService.GetListGroupByUserId(user.Id).Where(x => x.ID != dbApplicationGroup.ID).SelectMany(x => _applicationRoleService.GetListRoleByGroupId(x.ID))).Select(x => x.Name).Distinct().ToArray();
                            // The IdentityResult of each removal and each addition is not
                            // inspected. A failed call is skipped silently, and the loop carries
                            // on with the next role.
                            foreach (var role in listNewRoleOfUser)
                            {
                                await _userManager.AddToRoleAsync(user.Id, role);
                            }
                        }

                        // Thêm menu vào nhóm

                        List<ApplicationGroupMenu> listMenuGroup = new List<ApplicationGroupMenu>();
                        // Menu links are rebuilt after the role work, in the same way as in the
                        // add action, and saved by the menu service.
                        foreach (int menu in menus ?? Enumerable.Empty<int>())
                        {
                            listMenuGroup.Add(new ApplicationGroupMenu()
                            {
                                GroupId = dbApplicationGroup.ID,
                                MenuId = menu
                            });
                        }
                        _menuService.AddMenusToGroup(listMenuGroup, dbApplicationGroup.ID);
                        _menuService.Save();
                    }
                }
                
            }
            catch (Exception ex)
            {
                // An exception anywhere, including partway through the per-user loop, only shows
                // its message. Steps already saved, such as the rename and the role links, stay in
                // place.
                ViewData["EditError"] = ex.Message;
            }
            return GridApplicationGroupPartial();
        }

        /// <summary>
        /// Deletes the group and saves the change. This action does not adjust the Identity roles
        /// of the group's former members itself. Any exception becomes the grid error.
        /// </summary>
        public ActionResult RemoveDataApplicationGroup(int id)
        {
            try
            {
                var deleteApplicationGroup = _applicationGroupService.Delete(id);
                _applicationGroupService.Save();
                var applicationGroupViewModel = _mapper.Map<ApplicationGroup, ApplicationGroupViewModel>(deleteApplicationGroup);
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
            }
            return GridApplicationGroupPartial();
        }

        #endregion

        #region Quản lý người dùng - Application User

        /// <summary>
        /// Renders all Identity users. Active employees and active levels go into ViewBag for the
        /// grid's lookup columns. On any exception the partial is rendered with no model at all.
        /// </summary>
        public ActionResult GridApplicationUserPartial()
        {
            try
            {
                // Users is queried through the manager's store and enumerated when AutoMapper maps
                // it, so an error in the store surfaces inside this try block.
                var dbApplicationUser = _userManager.Users;
                var applicationUserVmList = _mapper.Map<IEnumerable<ApplicationUser>, IEnumerable<ApplicationUserViewModel>>(dbApplicationUser);

                var dbEmployee = _employeeService.GetAllByActive(true);
                var employeeVm = _mapper.Map<IEnumerable<Employee>, IEnumerable<EmployeeViewModel>>(dbEmployee);
                ViewBag.Employee = employeeVm;

                var dbLevel = _levelService.GetAllByActive(true);
                var levelVm = _mapper.Map<IEnumerable<Level>, IEnumerable<LevelViewModel>>(dbLevel);
                ViewBag.Level = levelVm;
                return PartialView("GridApplicationUserPartial", applicationUserVmList);
            }
            catch (Exception)
            {
                return PartialView("GridApplicationUserPartial");
            }
         
        }
        /// <summary>
        /// Feeds the group multi-select in the account editor with all groups. On failure the
        /// partial is rendered with no model.
        /// </summary>
        public ActionResult DropDownEditApplicationGroupPartial()
        {
            try
            {
                var dbApplicationGroup = _applicationGroupService.GetAll();
                var applicationGroupViewModel = _mapper.Map<IEnumerable<ApplicationGroup>, IEnumerable<ApplicationGroupViewModel>>(dbApplicationGroup);
                return PartialView("DropDownEditApplicationGroupPartial", applicationGroupViewModel);
            }
            catch (Exception)
            {
                return PartialView("DropDownEditApplicationGroupPartial");
            }
           
        }

        /// <summary>
        /// Active grade groups are passed to the view as a list of entities, with no view-model
        /// mapping, unlike employees and levels.
        /// </summary>
        public ActionResult DropDownEditGradeGroupPartial()
        {
            try
            {
                var dbGradeGroup = _gradeGroupService.GetAllByActive(true);
                return PartialView("DropDownEditGradeGroupPartial", dbGradeGroup.ToList());
            }
            catch (Exception)
            {
                return PartialView("DropDownEditGradeGroupPartial");
            }
        }
        /// <summary>
        /// gradeGroups holds the selected grade group ids, and the course list is narrowed to them.
        /// The list is passed to the service as bound, including when it is null.
        /// </summary>
        public ActionResult DropDownEditCoursePartial(List<int> gradeGroups)
        {
            try
            {
                var dbCourse = _courseService.GetAllByGradeGroups(gradeGroups);
               
                return PartialView("DropDownEditCoursePartial", dbCourse.ToList());
            }
            catch (Exception)
            {
                return PartialView("DropDownEditCoursePartial");
            }
        }
        /// <summary>
        /// Same narrowing as for courses, but over grades. ToList runs the query inside the try
        /// block, so a query failure renders the empty partial.
        /// </summary>
        public ActionResult DropDownEditGradePartial(List<int> gradeGroups)
        {
            try
            {
                var dbGrade = _gradeService.GetAllByGradeGroups(gradeGroups);
                return PartialView("DropDownEditGradePartial", dbGrade.ToList());
            }
            catch (Exception)
            {
                return PartialView("DropDownEditGradePartial");
            }
        }

        /// <summary>
        /// Active employees for the account editor's employee combobox. The chosen employee
        /// supplies the account's email and phone number.
        /// </summary>
        public ActionResult ComboboxEmployeePartital()
        {
            try
            {
                var dbEmployee = _employeeService.GetAllByActive(true);
                var employeeVm = _mapper.Map<IEnumerable<Employee>, IEnumerable<EmployeeViewModel>>(dbEmployee);
                return PartialView("ComboboxEmployeePartital", employeeVm);
            }
            catch (Exception)
            {
                return PartialView("ComboboxEmployeePartital");
            }
        }
        /// <summary>
        /// Active levels for the account editor's level combobox. On failure the partial is
        /// rendered with no model.
        /// </summary>
        public ActionResult ComboboxLevelPartital()
        {
            try
            {
                var dbLevel = _levelService.GetAllByActive(true);
                var levelVm = _mapper.Map<IEnumerable<Level>, IEnumerable<LevelViewModel>>(dbLevel);
                return PartialView("ComboboxLevelPartital", levelVm);
            }
            catch (Exception)
            {
                return PartialView("ComboboxLevelPartital");
            }
        }

        /// <summary>
        /// Returns the user's groups as JSON for preselecting the account editor. On failure the
        /// reply is an empty string rather than an array, so the client receives one of two shapes.
        /// </summary>
        public ActionResult GetListGroupByUserId(string userId)
        {
            try
            {
                var dbApplicationGroup = _applicationGroupService.GetListGroupByUserId(userId);
                var applicationGroupViewModel = _mapper.Map<IEnumerable<ApplicationGroup>, IEnumerable<ApplicationGroupViewModel>>(dbApplicationGroup);
                return Json(applicationGroupViewModel, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return Json("", JsonRequestBehavior.AllowGet);
            }
         
        }

        /// <summary>
        /// Grade groups linked to the user, returned as JSON entities. Errors produce an empty
        /// string, the same way as for groups.
        /// </summary>
        public ActionResult GetListGradeGroupByUserId(string userId)
        {
            try
            {
                var dbGradeGroup = _gradeGroupService.GetListGradeGroupUserId(userId);
                return Json(dbGradeGroup.ToList(), JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return Json("", JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Courses linked to the user, materialised with ToList inside the try block so a query
        /// error is caught here.
        /// </summary>
        public ActionResult GetListCourseByUserId(string userId)
        {
            try
            {
                var dbCourse = _courseService.GetListCourseByUserId(userId);
                return Json(dbCourse.ToList(), JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return Json("", JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Grades linked to the user, in the same JSON shape and with the same fallback as the
        /// other per-user lists.
        /// </summary>
        public ActionResult GetListGradeByUserId(string userId)
        {
            try
            {
                var dbGrade = _gradeService.GetListGradeUserId(userId);
                return Json(dbGrade.ToList(), JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return Json("", JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Creates an Identity account for an existing employee, then records its groups, its group
        /// roles, and its grade group, course and grade scopes. A posted name longer than two
        /// characters becomes the user name after trimming; otherwise the employee's email is used.
        /// The length test runs before trimming, so "  ab  " passes and is stored as "ab". Both
        /// branches then run the same sequence. Every reply is JSON with Status 0 or -1.
        /// </summary>
        public async Task<ActionResult> AddDataApplicationUser(string username, int employee, int level, IEnumerable<int> applicationGroups, IEnumerable<int> gradeGroups , IEnumerable<int> courses , IEnumerable<int> grades )
        {
            
            var dbEmployee = _employeeService.GetById(employee);
            // If the employee is missing, the reply is the final -1 message, and no Identity
            // lookup is made.
            if (dbEmployee != null)
            {
                if (username != null && username.Length > 2)
                {
                    username = username.Trim();
                    //Check email
                    var dbApplicationUserGetByEmail = await _userManager.FindByEmailAsync(dbEmployee.Email);
                     // Check username
                    var dbApplicationUserGetByUserName = await _userManager.FindByNameAsync(username);
                    // Email uniqueness is checked before the user name. When both collide, the
                    // email message is returned, and nothing has been written yet.
                    if(dbApplicationUserGetByEmail != null)
                    {
                        var rs = new
                        {
                            Status = -1,
                            Message = "Đã tồn tại email: " + dbApplicationUserGetByEmail.Email
                        };
                        return Json(rs, JsonRequestBehavior.AllowGet);
                    }
                    if(dbApplicationUserGetByUserName != null)
                    {
                        var rs = new
                        {
                            Status = -1,
                            Message = "Đã tồn tại tài khoản: " + dbApplicationUserGetByUserName.UserName
                        };
                        return Json(rs, JsonRequestBehavior.AllowGet);
                    }
                    // Email and phone come from the employee record, not from the request.
                    // EmployeeId and LevelId tie the account back to that employee and the chosen
                    // level.
                    var newApplicationUser = new ApplicationUser()
                    {
                        UserName = username,
                        Email = dbEmployee.Email,
                        PhoneNumber = dbEmployee.PhoneNumber,
                        EmployeeId = employee,
                        LevelId = level
                    };
                    try
                    {
                        // The Id is assigned here as a new GUID string, before creation. The link
                        // rows below can therefore use it straight away.
                        newApplicationUser.Id = Guid.NewGuid().ToString();
                        // GeneratePassword(8, 1) yields eight characters, at least one of them
                        // non-alphanumeric. If the manager's password validator rejects it,
                        // CreateAsync reports failure and the generic failure reply is sent.
                        var password = System.Web.Security.Membership.GeneratePassword(8, 1);
                        var result = await _userManager.CreateAsync(newApplicationUser, password);
                        if (result.Succeeded)
                        {
                            var listApplicationUserGroup = new List<ApplicationUserGroup>();
                            // For each selected group, a membership row is collected and that
                            // group's roles are applied to the account right away. A null
                            // selection is treated as no groups.
                            foreach(var item in applicationGroups ?? Enumerable.Empty<int>())
                            {
                                listApplicationUserGroup.Add(new ApplicationUserGroup()
                                {
                                    GroupId = item,
                                    UserId = newApplicationUser.Id
                                });

                                // Each role is removed and then added again. When two selected
                                // groups share a role, the second pass re-adds it rather than
                                // adding a role the user already holds. Neither call's result is
                                // inspected.
                                var rolesByGroupId = _applicationRoleService.GetListRoleByGroupId(item);
                                foreach(var role in rolesByGroupId)
                                {
                                    await _userManager.RemoveFromRoleAsync(newApplicationUser.Id, role.Name);
                                    await _userManager.AddToRoleAsync(newApplicationUser.Id, role.Name);
                                }
                            }
                            // Membership rows are written only after the roles were applied in
                            // Identity. If this save throws, the roles stay and the catch returns
                            // the exception message.
                            _applicationGroupService.AddUserToGroups(listApplicationUserGroup, newApplicationUser.Id);
                            _applicationGroupService.Save();

                            // A non-null but empty gradeGroups still calls AddGradeGroupsToUser,
                            // with an empty list. Courses and grades below are skipped when they
                            // are empty.
                            if (gradeGroups != null)
                            {
                                List<UserGradeGroup> listUserGradeGroup = new List<UserGradeGroup>();
                                foreach(var item in gradeGroups)
                                {
                                    listUserGradeGroup.Add(new UserGradeGroup()
                                    {
                                        GradeGroupId = item,
                                        UserId = newApplicationUser.Id,
                                        CreateBy = User.Identity.Name
                                    });
                                }
                                // A false result stops the process with -1. By then the account,
                                // its roles and its group memberships already exist, and the
                                // course and grade scopes that follow are not written.
                                if (!_gradeGroupService.AddGradeGroupsToUser(listUserGradeGroup, newApplicationUser.Id))
                                {
                                    var rs = new
                                    {
                                        Status = -1,
                                        Message = "Phân quyền khối lớp chưa thành công"
                                    };
                                    return Json(rs, JsonRequestBehavior.AllowGet);
                                }
                            }
                            // Course scope rows carry the acting user's name in CreateBy. As with
                            // grade groups, a false result ends the action with -1.
                            if(courses != null && courses.Count() > 0)
                            {
                                List<UserCourse> listUserCourse = new List<UserCourse>();
                                foreach(var item in courses)
                                {
                                    listUserCourse.Add(new UserCourse()
                                    {
                                        CourseId = item,
                                        UserId = newApplicationUser.Id,
                                        CreateBy = User.Identity.Name
                                    });
                                }
                                if(!_courseService.AddCoursesToUser(listUserCourse, newApplicationUser.Id))
                                {
                                    var rs = new
                                    {
                                        Status = -1,
                                        Message = "Phân quyền môn chưa thành công"
                                    };
                                    return Json(rs, JsonRequestBehavior.AllowGet);
                                }
                            }
                            // Grade scope rows are built the same way as course rows. A failure
                            // here leaves the grade groups and courses already written.
                            if (grades != null && grades.Count() > 0)
                            {
                                List<UserGrade> listUserGrade = new List<UserGrade>();
                                foreach (var item in grades)
                                {
                                    listUserGrade.Add(new UserGrade()
                                    {
                                        GradeId = item,
                                        UserId = newApplicationUser.Id,
                                        CreateBy = User.Identity.Name
                                    });
                                  
                                }
                                if (!_gradeService.AddGradesToUser(listUserGrade, newApplicationUser.Id))
                                {
                                    var rs = new
                                    {
                                        Status = -1,
                                        Message = "Phân quyền lớp chưa thành công"
                                    };
                                    return Json(rs, JsonRequestBehavior.AllowGet);
                                }
                            }
                            // The generated password appears only in this success reply. This
                            // action does not store it or send it anywhere else.
                            var successResult = new
                            {
                                Status = 0,
                                Message = "Tạo tài khoản thành công, mật khẩu: " + password
                            };
                            return Json(successResult, JsonRequestBehavior.AllowGet);
                        }
                        else
                        {
                            // CreateAsync failed, for example because of a validation rule in the
                            // manager. The IdentityResult errors are not included in the reply.
                            var rs = new
                            {
                                Status = -1,
                                Message = "Tạo tài khoản không thành công"
                            };
                            return Json(rs, JsonRequestBehavior.AllowGet);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception after the Id was assigned, including one from the scope
                        // services, is reported by its message alone.
                        var rs = new
                        {
                            Status = -1,
                            Message = ex.Message
                        };
                        return Json(rs, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    //Check email
                    var dbApplicationUserGetByEmail = await _userManager.FindByEmailAsync(dbEmployee.Email);
                    // Check username
                    var dbApplicationUserGetByUserName = await _userManager.FindByNameAsync(dbEmployee.Email);
                    // Without a usable posted name, the employee's email serves as the user name.
                    // Both lookups therefore use the email, one by email and one by name, and the
                    // email clash is again reported first.
                    if (dbApplicationUserGetByEmail != null)
                    {
                        var rs = new
                        {
                            Status = -1,
                            Message = "Đã tồn tại email: " + dbApplicationUserGetByEmail.Email
                        };
                        return Json(rs, JsonRequestBehavior.AllowGet);
                    }
                    if (dbApplicationUserGetByUserName != null)
                    {
                        var rs = new
                        {
                            Status = -1,
                            Message = "Đã tồn tại tài khoản: " + dbApplicationUserGetByUserName.UserName
                        };
                        return Json(rs, JsonRequestBehavior.AllowGet);
                    }
                    // UserName and Email are the same value here. The rest of this branch repeats
                    // the sequence above step for step.
                    var newApplicationUser = new ApplicationUser()
                    {
                        UserName = dbEmployee.Email,
                        Email = dbEmployee.Email,
                        PhoneNumber = dbEmployee.PhoneNumber,
                        EmployeeId = employee,
                        LevelId = level
                    };
                    try
                    {
                        newApplicationUser.Id = Guid.NewGuid().ToString();
                        var password = System.Web.Security.Membership.GeneratePassword(8, 1);
                        var result = await _userManager.CreateAsync(newApplicationUser, password);
                        if (result.Succeeded)
                        {
                            var listApplicationUserGroup = new List<ApplicationUserGroup>();
                            // Groups and their roles are applied exactly as in the named branch,
                            // removing and then adding each role of each selected group.
                            foreach (var item in applicationGroups ?? Enumerable.Empty<int>())
                            {
                                listApplicationUserGroup.Add(new ApplicationUserGroup()
                                {
                                    GroupId = item,
                                    UserId = newApplicationUser.Id
                                });

                                var rolesByGroupId = _applicationRoleService.GetListRoleByGroupId(item);
                                foreach (var role in rolesByGroupId)
                                {
                                    await _userManager.RemoveFromRoleAsync(newApplicationUser.Id, role.Name);
                                    await _userManager.AddToRoleAsync(newApplicationUser.Id, role.Name);
                                }
                            }
                            _applicationGroupService.AddUserToGroups(listApplicationUserGroup, newApplicationUser.Id);
                            _applicationGroupService.Save();

                            // Same rule as in the named branch: a non-null empty grade group list
                            // still reaches the service, while empty courses and grades are
                            // skipped.
                            if (gradeGroups != null)
                            {
                                List<UserGradeGroup> listUserGradeGroup = new List<UserGradeGroup>();
                                foreach (var item in gradeGroups)
                                {
                                    listUserGradeGroup.Add(new UserGradeGroup()
                                    {
                                        GradeGroupId = item,
                                        UserId = newApplicationUser.Id,
                                        CreateBy = User.Identity.Name
                                    });
                                }
                                if (!_gradeGroupService.AddGradeGroupsToUser(listUserGradeGroup, newApplicationUser.Id))
                                {
                                    var rs = new
                                    {
                                        Status = -1,
                                        Message = "Phân quyền khối lớp chưa thành công"
                                    };
                                    return Json(rs, JsonRequestBehavior.AllowGet);
                                }
                            }
                            if (courses != null && courses.Count() > 0)
                            {
                                List<UserCourse> listUserCourse = new List<UserCourse>();
                                foreach (var item in courses)
                                {
                                    listUserCourse.Add(new UserCourse()
                                    {
                                        CourseId = item,
                                        UserId = newApplicationUser.Id,
                                        CreateBy = User.Identity.Name
                                    });
                                }
                                if (!_courseService.AddCoursesToUser(listUserCourse, newApplicationUser.Id))
                                {
                                    var rs = new
                                    {
                                        Status = -1,
                                        Message = "Phân quyền môn chưa thành công"
                                    };
                                    return Json(rs, JsonRequestBehavior.AllowGet);
                                }
                            }
                            if (grades != null && grades.Count() > 0)
                            {
                                List<UserGrade> listUserGrade = new List<UserGrade>();
                                foreach (var item in grades)
                                {
                                    listUserGrade.Add(new UserGrade()
                                    {
                                        GradeId = item,
                                        UserId = newApplicationUser.Id,
                                        CreateBy = User.Identity.Name
                                    });

                                }
                                if (!_gradeService.AddGradesToUser(listUserGrade, newApplicationUser.Id))
                                {
                                    var rs = new
                                    {
                                        Status = -1,
                                        Message = "Phân quyền lớp chưa thành công"
                                    };
                                    return Json(rs, JsonRequestBehavior.AllowGet);
                                }
                            }
                            // The reply is the same as in the named branch, carrying the generated
                            // password in its message.
                            var successResult = new
                            {
                                Status = 0,
                                Message = "Tạo tài khoản thành công, mật khẩu: " + password
                            };
                            return Json(successResult, JsonRequestBehavior.AllowGet);
                        }
                        else
                        {
                            var rs = new
                            {
                                Status = -1,
                                Message = "Tạo tài khoản không thành công"
                            };
                            return Json(rs, JsonRequestBehavior.AllowGet);
                        }
                    }
                    catch (Exception ex)
                    {
                        var rs = new
                        {
                            Status = -1,
                            Message = ex.Message
                        };
                        return Json(rs, JsonRequestBehavior.AllowGet);
                    }
                }
              }
            else
            {
                // The employee id did not match any record, so no account work was attempted.
                var rs = new
                {
                    Status = -1,
                    Message = "Dữ liệu thông tin không tồn tại"
                };
                return Json(rs, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Updates an account's name, employee link and level, then replaces its group-derived
        /// roles, its memberships and its scopes. Both the account and the employee must exist. A
        /// name longer than two characters after trimming replaces the user name; otherwise the
        /// current name is kept and only the email clash is checked. Matches on the account's own
        /// Id are ignored.
        /// </summary>
        public async Task<ActionResult> EditDataApplicationUser(string id, string username, int employee, int level, IEnumerable<int> applicationGroups, IEnumerable<int> gradeGroups, IEnumerable<int> courses, IEnumerable<int> grades)
        {
            var dbApplicationUser = await _userManager.FindByIdAsync(id);
            var dbEmployee = _employeeService.GetById(employee);
            if (dbApplicationUser != null && dbEmployee != null)
            {
                // A null name becomes an empty string before trimming. A missing name therefore
                // takes the else branch instead of throwing.
                username = (username ?? "").Trim();
                if (username.Length > 2)
                {
                    var dbApplicationUserGetByEmail = await _userManager.FindByEmailAsync(dbEmployee.Email);
                    // Check username
                    var dbApplicationUserGetByUserName = await _userManager.FindByNameAsync(username);
                    // An email held by this same account is allowed. The employee's email clashes
                    // only when it belongs to a different account.
                    if (dbApplicationUserGetByEmail != null)
                    {
                        if(dbApplicationUserGetByEmail.Id != dbApplicationUser.Id)
                        {
                            var mgs = new
                            {
                                Status = -1,
                                Message = "Đã tồn tại email: " + dbApplicationUserGetByEmail.Email
                            };
                            return Json(mgs, JsonRequestBehavior.AllowGet);
                        }
                       
                    }
                    // The same self-match rule applies to the user name, so keeping the current
                    // name passes.
                    if (dbApplicationUserGetByUserName != null)
                    {
                        if(dbApplicationUserGetByUserName.Id != dbApplicationUser.Id)
                        {
                            var mgs = new
                            {
                                Status = -1,
                                Message = "Đã tồn tại tài khoản: " + dbApplicationUserGetByUserName.UserName
                            };
                            return Json(mgs, JsonRequestBehavior.AllowGet);
                        }
                    }
                    try
                    {
                        // Email and phone are refreshed from the employee record. Linking the
                        // account to a different employee also changes the account's email and
                        // phone.
                        var applicationUserViewModel = new ApplicationUserViewModel()
                        {
                            Id = id,
                            EmployeeId = employee,
                            LevelId = level,
                            UserName = username,
                            Email = dbEmployee.Email,
                            PhoneNumber = dbEmployee.PhoneNumber,
                           
                        };
                        dbApplicationUser.UpdateApplicationUser(applicationUserViewModel, "add");
                        // UpdateAsync runs the manager's user validation. On failure the reply is
                        // -1, and no roles, groups or scopes have been touched.
                        var result = await _userManager.UpdateAsync(dbApplicationUser);
                        if (result.Succeeded)
                        {
                            //Cập nhật lại quyền cho user
                            var groupsByUserId = _applicationGroupService.GetListGroupByUserId(id);
                            // The user's groups are read before AddUserToGroups runs, so this is
                            // the old membership, and the roles of each old group are removed.
                            // Roles held outside any group stay, unlike the group edit, which
                            // clears every role. Example: old group G1 grants A and B, new group
                            // G2 grants B and C. A and B are removed, then B and C are added.
                            foreach (ApplicationGroup item in groupsByUserId)
                            {
                                //Xóa hết các role của user đó
                                var rolesOfGroup = _applicationRoleService.GetListRoleByGroupId(item.ID);
                                foreach (var role in rolesOfGroup)
                                {
                                    await _userManager.RemoveFromRoleAsync(id, role.Name);
                                }
                            }

                            var listApplicationUserGroup = new List<ApplicationUserGroup>();
                            // The roles of each newly selected group are added without
                            // deduplication across groups. The result of each AddToRoleAsync call
                            // is not inspected.
                            foreach (var item in applicationGroups ?? Enumerable.Empty<int>())
                            {
                                listApplicationUserGroup.Add(new ApplicationUserGroup()
                                {
                                    GroupId = item,
                                    UserId = id
                                });

                                var rolesByGroupId = _applicationRoleService.GetListRoleByGroupId(item);
                                foreach (var role in rolesByGroupId)
                                {
                                    await _userManager.AddToRoleAsync(id, role.Name);
                                }
                            }
                            // The membership rows are handed over together with the user id, then
                            // saved.
                            _applicationGroupService.AddUserToGroups(listApplicationUserGroup, id);
                            _applicationGroupService.Save();

                            // Here null means clear: a missing list calls ClearGradeGroupsToUser,
                            // while an empty list still goes to AddGradeGroupsToUser. Grade group
                            // and course rows written here get no CreateBy, unlike the grade rows
                            // below.
                            if (gradeGroups != null)
                            {
                                List<UserGradeGroup> listUserGradeGroup = new List<UserGradeGroup>();
                                foreach (var item in gradeGroups)
                                {
                                    listUserGradeGroup.Add(new UserGradeGroup()
                                    {
                                        GradeGroupId = item,
                                        UserId = dbApplicationUser.Id
                                    });
                                }
                                if (!_gradeGroupService.AddGradeGroupsToUser(listUserGradeGroup, dbApplicationUser.Id))
                                {
                                    var rs = new
                                    {
                                        Status = -1,
                                        Message = "Phân quyền khối lớp chưa thành công"
                                    };
                                    return Json(rs, JsonRequestBehavior.AllowGet);
                                }
                            }
                            else if (!_gradeGroupService.ClearGradeGroupsToUser(dbApplicationUser.Id))
                            {
                                var rs = new
                                {
                                    Status = -1,
                                    Message = "Gỡ phân quyền khối lớp chưa thành công"
                                };
                                return Json(rs, JsonRequestBehavior.AllowGet);
                            }


                            // Courses follow the null-means-clear rule. Unlike the create action,
                            // there is no Count check, so an empty list reaches AddCoursesToUser.
                            if (courses != null)
                            {
                                List<UserCourse> listUserCourse = new List<UserCourse>();
                                foreach (var item in courses)
                                {
                                    listUserCourse.Add(new UserCourse()
                                    {
                                        CourseId = item,
                                        UserId = dbApplicationUser.Id
                                    });
                                }
                                if (!_courseService.AddCoursesToUser(listUserCourse, dbApplicationUser.Id))
                                {
                                    var rs = new
                                    {
                                        Status = -1,
                                        Message = "Phân quyền môn chưa thành công"
                                    };
                                    return Json(rs, JsonRequestBehavior.AllowGet);
                                }
                                    
                            }
                            else if(!_courseService.ClearCoursesToUser(dbApplicationUser.Id))
                            {
                                var rs = new
                                {
                                    Status = -1,
                                    Message = "Gỡ phân quyền môn chưa thành công"
                                };
                                return Json(rs, JsonRequestBehavior.AllowGet);
                            }

                            // Grades follow the same rule. Grade rows are stamped with the acting
                            // user's name.
                            if (grades != null)
                            {
                                List<UserGrade> listUserGrade = new List<UserGrade>();
                                foreach (var item in grades)
                                {
                                    listUserGrade.Add(new UserGrade()
                                    {
                                        GradeId = item,
                                        UserId = dbApplicationUser.Id,
                                        CreateBy = User.Identity.Name
                                    });

                                }
                                if (!_gradeService.AddGradesToUser(listUserGrade, dbApplicationUser.Id))
                                {
                                    var rs = new
                                    {
                                        Status = -1,
                                        Message = "Phân quyền lớp chưa thành công"
                                    };
                                    return Json(rs, JsonRequestBehavior.AllowGet);
                                }
                            }
                            else if (!_gradeService.ClearGradesToUser(dbApplicationUser.Id))
                            {
                                var rs = new
                                {
                                    Status = -1,
                                    Message = "Gỡ phân quyền lớp chưa thành công"
                                };
                                return Json(rs, JsonRequestBehavior.AllowGet);
                            }

                            
                            // Success is reported only after all three scope steps have passed. An
                            // earlier failure returns -1 with the account and roles already
                            // updated.
                            var successResult = new
                            {
                                Status = 0,
                                Message = "Cập nhật thành công"
                            };
                            return Json(successResult, JsonRequestBehavior.AllowGet);
                        }
                        else
                        {
                            // UpdateAsync refused the change, and nothing beyond the loaded entity
                            // was modified.
                            var rs = new
                            {
                                Status = -1,
                                Message = "Cập nhật không thành công"
                            };
                            return Json(rs, JsonRequestBehavior.AllowGet);
                        }
                    }
                    catch (Exception ex)
                    {
                        var rs = new
                        {
                            Status = -1,
                            Message = ex.Message
                        };
                        return Json(rs, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    //Check email
                    var dbApplicationUserGetByEmail = await _userManager.FindByEmailAsync(dbEmployee.Email);
                    // Check employee mail
                    if (dbApplicationUserGetByEmail != null)
                    {
                        // In this branch the user name is not changing, so only the employee's
                        // email is checked against other accounts.
                        if(dbApplicationUserGetByEmail.Id != dbApplicationUser.Id)
                        {
                            var rs = new
                            {
                                Status = -1,
                                Message = "Đã tồn tại email: " + dbApplicationUserGetByEmail.Email
                            };
                            return Json(rs, JsonRequestBehavior.AllowGet);
                        }
                       
                    }
                    try
                    {
                        // The existing UserName is carried over, so this update changes only the
                        // employee link, level, email and phone.
                        var applicationUserViewModel = new ApplicationUserViewModel()
                        {
                            Id = id,
                            EmployeeId = employee,
                            LevelId = level,
                            UserName = dbApplicationUser.UserName,
                            Email = dbEmployee.Email,
                            PhoneNumber = dbEmployee.PhoneNumber,
                            
                        };
                        dbApplicationUser.UpdateApplicationUser(applicationUserViewModel, "add");
                        var result = await _userManager.UpdateAsync(dbApplicationUser);
                        if (result.Succeeded)
                        {
                            //Cập nhật lại quyền cho user
                            var groupsByUserId = _applicationGroupService.GetListGroupByUserId(id);
                            // The roles of the old groups are removed, as in the named branch,
                            // before the new groups' roles are added.
                            foreach (ApplicationGroup item in groupsByUserId)
                            {
                                //Xóa hết các role của user đó
                                var rolesOfGroup = _applicationRoleService.GetListRoleByGroupId(item.ID);
                                foreach (var role in rolesOfGroup)
                                {
                                    await _userManager.RemoveFromRoleAsync(id, role.Name);
                                }
                            }

                            var listApplicationUserGroup = new List<ApplicationUserGroup>();
                            foreach (var item in applicationGroups ?? Enumerable.Empty<int>())
                            {
                                listApplicationUserGroup.Add(new ApplicationUserGroup()
                                {
                                    GroupId = item,
                                    UserId = id
                                });

                                var rolesByGroupId = _applicationRoleService.GetListRoleByGroupId(item);
                                foreach (var role in rolesByGroupId)
                                {
                                    await _userManager.AddToRoleAsync(id, role.Name);
                                }
                            }
                            _applicationGroupService.AddUserToGroups(listApplicationUserGroup, id);
                            _applicationGroupService.Save();

                            // Same null-means-clear handling for grade groups, courses and grades
                            // as in the named branch.
                            if (gradeGroups != null)
                            {
                                List<UserGradeGroup> listUserGradeGroup = new List<UserGradeGroup>();
                                foreach (var item in gradeGroups)
                                {
                                    listUserGradeGroup.Add(new UserGradeGroup()
                                    {
                                        GradeGroupId = item,
                                        UserId = dbApplicationUser.Id
                                    });
                                }
                                if (!_gradeGroupService.AddGradeGroupsToUser(listUserGradeGroup, dbApplicationUser.Id))
                                {
                                    var rs = new
                                    {
                                        Status = -1,
                                        Message = "Phân quyền khối lớp chưa thành công"
                                    };
                                    return Json(rs, JsonRequestBehavior.AllowGet);
                                }
                            }
                            else if (!_gradeGroupService.ClearGradeGroupsToUser(dbApplicationUser.Id))
                            {
                                var rs = new
                                {
                                    Status = -1,
                                    Message = "Gỡ phân quyền khối lớp chưa thành công"
                                };
                                return Json(rs, JsonRequestBehavior.AllowGet);
                            }


                            if (courses != null)
                            {
                                List<UserCourse> listUserCourse = new List<UserCourse>();
                                foreach (var item in courses)
                                {
                                    listUserCourse.Add(new UserCourse()
                                    {
                                        CourseId = item,
                                        UserId = dbApplicationUser.Id
                                    });
                                }
                                if (!_courseService.AddCoursesToUser(listUserCourse, dbApplicationUser.Id))
                                {
                                    var rs = new
                                    {
                                        Status = -1,
                                        Message = "Phân quyền môn chưa thành công"
                                    };
                                    return Json(rs, JsonRequestBehavior.AllowGet);
                                }

                            }
                            else if (!_courseService.ClearCoursesToUser(dbApplicationUser.Id))
                            {
                                var rs = new
                                {
                                    Status = -1,
                                    Message = "Gỡ phân quyền môn chưa thành công"
                                };
                                return Json(rs, JsonRequestBehavior.AllowGet);
                            }

                            if (grades != null)
                            {
                                List<UserGrade> listUserGrade = new List<UserGrade>();
                                foreach (var item in grades)
                                {
                                    listUserGrade.Add(new UserGrade()
                                    {
                                        GradeId = item,
                                        UserId = dbApplicationUser.Id,
                                        CreateBy = User.Identity.Name
                                    });

                                }
                                if (!_gradeService.AddGradesToUser(listUserGrade, dbApplicationUser.Id))
                                {
                                    var rs = new
                                    {
                                        Status = -1,
                                        Message = "Phân quyền lớp chưa thành công"
                                    };
                                    return Json(rs, JsonRequestBehavior.AllowGet);
                                }
                            }
                            else if (!_gradeService.ClearGradesToUser(dbApplicationUser.Id))
                            {
                                var rs = new
                                {
                                    Status = -1,
                                    Message = "Gỡ phân quyền lớp chưa thành công"
                                };
                                return Json(rs, JsonRequestBehavior.AllowGet);
                            }

                            // Same success reply as the named branch. No password is involved in
                            // an edit.
                            var successResult = new
                            {
                                Status = 0,
                                Message = "Cập nhật thành công"
                            };
                            return Json(successResult, JsonRequestBehavior.AllowGet);
                        }
                        else
                        {
                            var rs = new
                            {
                                Status = -1,
                                Message = "Cập nhật không thành công"
                            };
                            return Json(rs, JsonRequestBehavior.AllowGet);
                        }
                    }
                    catch (Exception ex)
                    {
                        var rs = new
                        {
                            Status = -1,
                            Message = ex.Message
                        };
                        return Json(rs, JsonRequestBehavior.AllowGet);
                    }
                }
            }
            else
            {
                // Either the account id or the employee id did not resolve, and the reply does not
                // say which one.
                var rs = new
                {
                    Status = -1,
                    Message = "Không tồn tại dữ liệu tài khoản hoặc thông tin"
                };
                return Json(rs, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Replaces the password without needing the old one. Any existing password is removed,
        /// then a fresh eight-character password is added and returned in the message. If
        /// AddPasswordAsync fails after the removal, the removal is not undone.
        /// </summary>
        public async Task<ActionResult> ResetPasswordApplicationUser(string id)
        {
            try
            {
                // AddPasswordAsync only accepts accounts that have no password, so an existing one
                // is removed first. Accounts without a password skip that step.
                if (await _userManager.HasPasswordAsync(id))
                {
                    await _userManager.RemovePasswordAsync(id);
                }
                var password = System.Web.Security.Membership.GeneratePassword(8, 1);
                var result = await _userManager.AddPasswordAsync(id, password);
                if (result.Succeeded)
                {
                    var mgs = new
                    {
                        Status = 0,
                        Message = "Khôi phục mật khẩu thành công, mật khẩu mới: " + password
                    };
                    return Json(mgs, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    var mgs = new
                    {
                        Status = -1,
                        Message = "Khôi phục mật khẩu không thành công"
                    };
                    return Json(mgs, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                var mgs = new
                {
                    Status = -1,
                    Message = ex.Message
                };
                return Json(mgs, JsonRequestBehavior.AllowGet);
            }
            
          
        }

        /// <summary>
        /// Strips every role from the account one by one, then deletes it. This action does not
        /// remove group memberships or scope rows itself. The replies cover success, a refused
        /// delete, a missing account and an exception.
        /// </summary>
        public async Task<ActionResult> RemoveDataApplicationUser(string id)
        {
            try
            {
                var dbApplicationUser = await _userManager.FindByIdAsync(id);
                if(dbApplicationUser != null)
                {
                    // Xóa quyền theo role
                    var roles = _userManager.GetRoles(id);
                    // GetRoles is the synchronous extension, unlike the awaited calls around it,
                    // and the removals are awaited one at a time.
                    foreach(var role in roles)
                    {
                        await _userManager.RemoveFromRoleAsync(dbApplicationUser.Id, role);
                    }
                    // Xóa tài khoản
                    var result = await _userManager.DeleteAsync(dbApplicationUser);
                    // DeleteAsync can refuse, and that case reports the account's user name in the
                    // -1 message.
                    if (result.Succeeded)
                    {
                        var mgs = new
                        {

                            Status = 0,
                            Message = "Xóa tài khoản thành công"
                        };
                        return Json(mgs, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        var mgs = new
                        {

                            Status = -1,
                            Message = "Chưa xóa được tài khoản: " + dbApplicationUser.UserName
                        };
                        return Json(mgs, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    var mgs = new
                    {

                        Status = -1,
                        Message = "Không tồn tại thông tin tài khoản này"
                    };
                    return Json(mgs, JsonRequestBehavior.AllowGet);
                }
          
            }
            catch (Exception ex)
            {
                var mgs = new
                {
                    Status = -1,
                    Message = ex.Message
                };
                return Json(mgs, JsonRequestBehavior.AllowGet);
            }
            
        }
        /// <summary>
        /// A block value of 1 locks the account, and any other value unlocks it. Locking turns
        /// lockout on and sets the end date to the year 9000, which keeps the account locked.
        /// Unlocking moves the end date one minute before now, so the lockout has already expired,
        /// while leaving lockout enabled.
        /// </summary>
        public async Task<ActionResult> UpdateStatusApplicationUser(string id, int block)
        {
            try
            {
                var user = await _userManager.FindByIdAsync(id);
                if (user != null)
                {
                    if (block == 1)
                    {
                        // khóa
                        var v_MaxDateTime = new DateTime(9000, 01, 01);
                        // Wait() blocks on these tasks inside the async action. The result of
                        // enabling lockout is not checked; only the end-date result decides the
                        // Status.
                        _userManager.SetLockoutEnabledAsync(user.Id, true).Wait();
                        var result = _userManager.SetLockoutEndDateAsync(user.Id, v_MaxDateTime);
                        result.Wait();
                        if (result.Result.Succeeded)
                        {
                            var mgs = new
                            {
                                Status = 0,
                                Message = "Thao tác thành công"
                            };
                            return Json(mgs, JsonRequestBehavior.AllowGet);
                        }
                        else
                        {
                            var mgs = new
                            {
                                Status = -1,
                                Message = "Chưa khóa được tài khoản này"
                            };
                            return Json(mgs, JsonRequestBehavior.AllowGet);
                        }
                    }
                    else
                    {
                        // Mở khóa
                        var result = _userManager.SetLockoutEndDateAsync(user.Id, DateTime.Now - TimeSpan.FromMinutes(1));
                        // A past end date is enough to unlock the account, because Identity treats
                        // an account as locked only while the end date lies in the future.
                        result.Wait();
                        if (result.Result.Succeeded)
                        {
                            var mgs = new
                            {
                                Status = 0,
                                Message = "Thao tác thành công"
                            };
                            return Json(mgs, JsonRequestBehavior.AllowGet);
                        }
                        else
                        {
                            var mgs = new
                            {
                                Status = -1,
                                Message = "Chưa mở khóa được tài khoản này"
                            };
                            return Json(mgs, JsonRequestBehavior.AllowGet);
                        }
                    }
                   
                }
                else
                {
                    // FindByIdAsync returned null for the id, so neither lock nor unlock was
                    // attempted.
                    var mgs = new
                    {

                        Status = -1,
                        Message = "Không tồn tại thông tin tài khoản này"
                    };
                    return Json(mgs, JsonRequestBehavior.AllowGet);
                }

            }
            catch (Exception ex)
            {
                var mgs = new
                {
                    Status = -1,
                    Message = ex.Message
                };
                return Json(mgs, JsonRequestBehavior.AllowGet);
            }
        }
        #endregion
    }
}
