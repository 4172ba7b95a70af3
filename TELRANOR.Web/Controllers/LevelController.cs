/*
 * Handles adding, editing, deleting, activating and deactivating Level records for the grid on the
 * Level page. Each action hands storage to the injected level service. Whatever the outcome, each
 * action then re-renders the grid through GridLevelPartial with the caller's active flag, so
 * errors reach the grid only through ViewData["EditError"]. Add and update reject a Value or Name
 * already held by another record before writing. They stamp audit fields with the current time and
 * the signed-in user's name. Service results report success through Status and carry a message in
 * Notication.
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
    public class LevelController : Controller
    {
        private readonly ILevelService _levelService;
        private readonly AutoMapper.IMapper _mapper;

        public LevelController(ILevelService levelService, AutoMapper.IMapper mapper)
        {
            _levelService = levelService;
            _mapper = mapper;
        }

        [Session]
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "Level";
            return View();
        }
        /// <summary>
        /// Fetches the levels whose Active flag matches the argument, maps them to view models and
        /// renders the grid partial; every other action ends here so the grid reloads with the same
        /// filter.
        /// </summary>
        public ActionResult GridLevelPartial(bool active)
        {

            var model = _levelService.GetAllByActive(active);
            var modelVm = _mapper.Map<IEnumerable<LevelViewModel>>(model);
            return PartialView("GridLevelPartial", modelVm);
        }
        [Authorize]
        public ActionResult EditModesAddNewPartial(LevelViewModel levelViewModel, bool active)
        {
            // A model binding failure skips the service entirely and only re-renders the grid with
            // a generic error.
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridLevelPartial(active);
            }

            try
            {
                // Both lookups run before either check, so when Value and Name are both taken the
                // Value clash is the one reported.
                var oldValue = _levelService.GetByValue(levelViewModel.Value);

                var oldName = _levelService.GetByName(levelViewModel.Name);
                if (oldValue != null)
                {
                    ViewData["EditError"] = $"Đã tồn tại giá trị cấp độ: {levelViewModel.Value}";
                    return GridLevelPartial(active);
                }
                if (oldName != null)
                {
                    ViewData["EditError"] = $"Đã tồn tại tên cấp độ: {levelViewModel.Name}";
                    return GridLevelPartial(active);
                }
                // UpdateLevel copies the submitted fields onto the new entity; the audit fields
                // and Active = true are set after it, so they take precedence over anything copied
                // from the view model.
                Level level = new Level();
                level.UpdateLevel(levelViewModel);
                level.CreateDate = DateTime.Now;
                level.CreateBy = User.Identity.Name;
                level.Active = true;
                var result = _levelService.Add(level);
                if (result.Status)
                {
                    return GridLevelPartial(active);
                }
                else
                {
                    // A failed service result is not an exception; its Notication text is shown
                    // instead.
                    ViewData["EditError"] = result.Notication;
                    return GridLevelPartial(active);
                }

            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridLevelPartial(active);
            }
        }
        [Authorize]
        public ActionResult EditModesUpdatePartial(LevelViewModel levelViewModel, bool active)
        {
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridLevelPartial(active);
            }
            try
            {
                // The record is loaded first so the duplicate checks can exclude it, because
                // matching its own Value or Name is allowed; for example, renaming level 3 while
                // keeping its Value passes because GetByValue returns level 3 itself.
                var level = _levelService.GetById(levelViewModel.ID);
                if (level == null)
                {
                    ViewData["EditError"] = "Không tồn tại dữ liệu này";
                    return GridLevelPartial(active);
                }
                var oldValue = _levelService.GetByValue(levelViewModel.Value);
                var oldName = _levelService.GetByName(levelViewModel.Name);
                if (oldValue != null && oldValue.ID != level.ID)
                {
                    ViewData["EditError"] = $"Đã tồn tại giá trị cấp độ: {levelViewModel.Value}";
                    return GridLevelPartial(active);
                }
                else
                {
                    if (oldName != null && oldName.ID != level.ID)
                    {
                        ViewData["EditError"] = $"Đã tồn tại tên cấp độ: {levelViewModel.Name}";
                        return GridLevelPartial(active);
                    }
                    else
                    {
                        level.UpdateLevel(levelViewModel);
                        level.UpdateDate = DateTime.Now;
                        level.UpdateBy = User.Identity.Name;
                        var result = _levelService.Update(level);
                        if (result.Status)
                        {
                            return GridLevelPartial(active);
                        }
                        else
                        {
                            ViewData["EditError"] = result.Notication;
                            return GridLevelPartial(active);
                        }
                    }

                }

            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridLevelPartial(active);
            }
        }
        [Authorize(Roles = "RemoveLevel")]
        public ActionResult RemoveData(int id, bool active)
        {
            try
            {
                // This removes the row through the service and needs the RemoveLevel role, whereas
                // EditModesDeletePartial only clears Active.
                var result = _levelService.Delete(id);
                if (result.Status)
                {
                    return GridLevelPartial(active);
                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridLevelPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridLevelPartial(active);
            }
        }
        [Authorize(Roles = "ActiveLevel")]
        public ActionResult ActiveData(int id, bool active)
        {
            try
            {
                // If GetById returns null, setting Active throws and the catch block shows that
                // exception's message on the grid.
                var level = _levelService.GetById(id);
                level.Active = true;
                level.ActiveDate = DateTime.Now;
                level.ActiveBy = User.Identity.Name;
                var result = _levelService.Update(level);
                if (result.Status)
                {
                    return GridLevelPartial(active);
                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridLevelPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridLevelPartial(active);
            }
        }
        /// <summary>
        /// Despite the name, this only deactivates: it sets Active to false, records who did it and
        /// when in ActiveBy and ActiveDate, and keeps the row.
        /// </summary>
        [Authorize(Roles = "DeactiveLevel")]
        public ActionResult EditModesDeletePartial(LevelViewModel levelViewModel, bool active)
        {
            try
            {
                var level = _levelService.GetById(levelViewModel.ID);
                level.Active = false;
                level.ActiveDate = DateTime.Now;
                level.ActiveBy = User.Identity.Name;
                var result = _levelService.Update(level);
                if (result.Status)
                {
                    return GridLevelPartial(active);
                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridLevelPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridLevelPartial(active);
            }
        }
    }
}
