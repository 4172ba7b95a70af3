/*
 * Manages MenuGroup records behind the grid on the MenuGroup page: listing by active state,
 * adding, editing, deleting and switching Active on or off. Each action works through the injected
 * menu group service. It finishes by re-rendering GridMenuGroupPartial for the same active filter,
 * putting any validation message, service Notication or exception message in
 * ViewData["EditError"]. Names must be unique across groups and are checked before add and update.
 * Creation and edits stamp the current time and the signed-in user's name onto the audit fields,
 * and activation changes stamp ActiveDate and ActiveBy.
 */
using TELRANOR.Model.Models;
using TELRANOR.Service;
using TELRANOR.Web.Infrastructure.Extensions;
using TELRANOR.Web.Models;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using AutoMapper;
using TELRANOR.Web.Controllers;

namespace TELRANOR.Web.Controllers
{
    public class MenuGroupController : Controller
    {
        private readonly IMenuGroupService _menuGroupService;
        private readonly AutoMapper.IMapper _mapper;

        public MenuGroupController(IMenuGroupService menuGroupService, AutoMapper.IMapper mapper)
        {
            _menuGroupService = menuGroupService;
            _mapper = mapper;
        }

        [Session]
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "MenuGroup";
            return View();
        }
        /// <summary>
        /// Filters groups by the Active flag passed in and maps them to MenuGroupViewModel; the
        /// partial view name is fixed so every action can return this result directly.
        /// </summary>
        public ActionResult GridMenuGroupPartial(bool active)
        {
            var model = _menuGroupService.GetAllByActive(active);
            var modelVm = _mapper.Map<IEnumerable<MenuGroupViewModel>>(model);
            return PartialView("GridMenuGroupPartial", modelVm);
        }
        [Authorize]
        public ActionResult EditModesAddNewPartial(MenuGroupViewModel menuGroupViewModel, bool active)
        {
            // Invalid binding returns before any lookup, so nothing is written.
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridMenuGroupPartial(active);
            }

            try
            {
                // A non-null match means the name is already taken, and nothing is added.
                var oldName =  _menuGroupService.GetByName(menuGroupViewModel.Name);
                if (oldName != null)
                {
                    ViewData["EditError"] = $"Đã tồn tại tên nhóm menu: {menuGroupViewModel.Name}";
                    return GridMenuGroupPartial(active);
                }
                else
                {
                    // Active is forced to true after UpdateMenuGroup so a new group starts active,
                    // and CreateBy comes from the authenticated identity rather than the form.
                    MenuGroup menuGroup = new MenuGroup();
                    menuGroup.UpdateMenuGroup(menuGroupViewModel);
                    menuGroup.CreateDate = DateTime.Now;
                    menuGroup.CreateBy = User.Identity.Name;
                    menuGroup.Active = true;

                    var result = _menuGroupService.Add(menuGroup);
                    if (result.Status)
                    {
                        return GridMenuGroupPartial(active);
                    }
                    else
                    {
                        ViewData["EditError"] = result.Notication;
                        return GridMenuGroupPartial(active);
                    }
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridMenuGroupPartial(active);
            }
        }
        [Authorize]
        public ActionResult EditModesUpdatePartial(MenuGroupViewModel menuGroupViewModel, bool active)
        {
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridMenuGroupPartial(active);
            }
            try
            {
                // A missing ID stops the edit with a not-found message before any name check runs.
                var menuGroup = _menuGroupService.GetById(menuGroupViewModel.ID);
                if (menuGroup == null)
                {
                    ViewData["EditError"] = "Không tồn tại dữ liệu này";
                    return GridMenuGroupPartial(active);
                }
                var oldName = _menuGroupService.GetByName(menuGroupViewModel.Name);
                {
                    // A name clash is ignored when the match is this same group, so saving without
                    // renaming succeeds; for example, group 5 named X resubmitted as X finds group
                    // 5 and passes.
                    if (oldName != null && oldName.ID != menuGroup.ID)
                    {
                        ViewData["EditError"] = $"Đã tồn tại tên nhóm menu: {menuGroupViewModel.Name}";
                        return GridMenuGroupPartial(active);
                    }
                }
                // Changes are copied onto the entity loaded above, and the update stamps are set
                // after the copy so they take precedence.
                menuGroup.UpdateMenuGroup(menuGroupViewModel);
                {

                    menuGroup.UpdateDate = DateTime.Now;
                    menuGroup.UpdateBy = User.Identity.Name;
                    var result = _menuGroupService.Update(menuGroup);
                    if (result.Status)
                    {
                        return GridMenuGroupPartial(active);
                    }
                    else
                    {
                        ViewData["EditError"] = result.Notication;
                        return GridMenuGroupPartial(active);
                    }
                }

            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridMenuGroupPartial(active);
            }
        }
        [Authorize(Roles = "RemoveMenuGroup")]
        public ActionResult RemoveData(int id, bool active)
        {
            try
            {
                // Deletes by id and needs the RemoveMenuGroup role; the returned Status decides
                // whether Notication is shown.
                var result = _menuGroupService.Delete(id);
                if (result.Status)
                {
                    return GridMenuGroupPartial(active);
                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridMenuGroupPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridMenuGroupPartial(active);
            }
        }
        [Authorize(Roles = "ActiveMenuGroup")]
        public ActionResult ActiveData(int id, bool active)
        {
            try
            {
                // A null result from GetById makes the next line throw, and the catch turns that
                // into the error message on the grid.
                var menuGroup = _menuGroupService.GetById(id);
                menuGroup.Active = true;
                menuGroup.ActiveDate = DateTime.Now;
                menuGroup.ActiveBy = User.Identity.Name;
                var result = _menuGroupService.Update(menuGroup);
                if (result.Status)
                {
                    return GridMenuGroupPartial(active);
                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridMenuGroupPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridMenuGroupPartial(active);
            }
        }
        [Authorize(Roles = "DeactiveMenuGroup")]
        public ActionResult EditModesDeletePartial(MenuGroupViewModel menuGroupViewModel, bool active)
        {
            try
            {
                // Unlike ActiveData, this checks for a missing group and returns a not-found
                // message instead of relying on an exception.
                var menuGroup = _menuGroupService.GetById(menuGroupViewModel.ID);
                if (menuGroup == null)
                {
                    ViewData["EditError"] = "Không tồn tại dữ liệu này";
                    return GridMenuGroupPartial(active);
                }
                // Clearing Active keeps the row but moves it out of the active grid; ActiveDate
                // and ActiveBy record deactivation as well as activation.
                menuGroup.Active = false;
                menuGroup.ActiveDate = DateTime.Now;
                menuGroup.ActiveBy = User.Identity.Name;
                var result = _menuGroupService.Update(menuGroup);
                if (result.Status)
                {
                    return GridMenuGroupPartial(active);
                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridMenuGroupPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridMenuGroupPartial(active);
            }
        }
    }
}
