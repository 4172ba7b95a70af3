/*
 * Maintains the list of question types behind an editable grid. Index serves the hosting page, and
 * GridTypeQuestionPartial loads the types whose Active flag matches the requested filter, maps
 * them to view models and renders the grid. Each editing action ends by re-rendering that grid
 * with the caller's active flag, whether it succeeds or fails, and failures travel as text in
 * ViewData["EditError"]. Adding and renaming enforce name uniqueness through GetByName,
 * deactivation and reactivation flip Active and stamp ActiveDate and ActiveBy, and RemoveData
 * hands the id to the service's Delete.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using TELRANOR.Web.Models;
using AutoMapper;
using TELRANOR.Service;
using TELRANOR.Model.Models;
using TELRANOR.Web.Infrastructure.Extensions;

namespace TELRANOR.Web.Controllers
{
    public class TypeQuestionController : Controller
    {
        /// <summary>
        /// Service behind every lookup and write in this controller; it is set once by the
        /// constructor together with the mapper.
        /// </summary>
        private ITypeQuestionService _typeQuestionService;
        private readonly IMapper _mapper;
        public TypeQuestionController(ITypeQuestionService typeQuestionService, IMapper mapper)
        {
            _typeQuestionService = typeQuestionService;
            _mapper = mapper;
        }

        #region Views
        [Session]
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "TypeQuestion";
            return View();
        }

        /// <summary>
        /// The active flag picks which records are listed; each editing action passes its own flag
        /// back here, so the user sees the same filtered grid after an edit.
        /// </summary>
        [Authorize]
        public ActionResult GridTypeQuestionPartial(bool active)
        {
            var model = _typeQuestionService.GetAllByActive(active);
            // AutoMapper turns the entity sequence into view models using whatever mapping the
            // injected IMapper holds.
            var TypeQuestionViewModel = _mapper.Map<IEnumerable<TypeQuestion>, IEnumerable<TypeQuestionViewModel>>(model);
            return PartialView("GridTypeQuestionPartial", TypeQuestionViewModel);
        }

        /// <summary>
        /// Creates a type from the grid's add form; the active argument only chooses which grid is
        /// re-rendered, and the new record is always saved with Active true.
        /// </summary>
        [Authorize]
        public ActionResult EditModesAddNewPartial(TypeQuestionViewModel typeQuestionViewModel, bool active)
        {
            // Binding or validation errors stop here before any service call, and the grid returns
            // with a generic message.
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridTypeQuestionPartial(active);
            }
            try
            {
                // Any record returned for this name blocks the insert, so a duplicate is refused
                // before Add is attempted.
                var _check = _typeQuestionService.GetByName(typeQuestionViewModel.Name);
                if (_check != null)
                {
                    ViewData["EditError"] = "Đã tồn tại tên loại câu hỏi: " + typeQuestionViewModel.Name;
                    return GridTypeQuestionPartial(active);
                }

                // UpdateTypeQuestion copies the form onto the new entity; the audit fields and
                // Active are set after it, so those values win over anything it may have copied.
                var model = new TypeQuestion();
                model.UpdateTypeQuestion(typeQuestionViewModel);
                model.CreateDate = DateTime.Now;
                model.CreateBy = User.Identity.Name;
                model.Active = true;

                // Add reports the outcome through Status and a Notication message rather than by
                // throwing; on failure that message becomes the grid's error text.
                var result = _typeQuestionService.Add(model);
                if (result.Status)
                {
                    return GridTypeQuestionPartial(active);
                }
                ViewData["EditError"] = result.Notication;
                return GridTypeQuestionPartial(active);
            }
            catch (Exception e)
            {
                // Exceptions are not rethrown; their message is shown in the grid, so the client
                // still receives a grid response.
                ViewData["EditError"] = e.Message;
                return GridTypeQuestionPartial(active);
            }
        }

        /// <summary>
        /// Edits an existing type in place, found by the ID posted with the form.
        /// </summary>
        [Authorize]
        public ActionResult EditModesUpdatePartial(TypeQuestionViewModel typeQuestionViewModel, bool active)
        {
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridTypeQuestionPartial(active);
            }
            try
            {
                var _model = _typeQuestionService.GetById(typeQuestionViewModel.ID);
                if (_model != null)
                {
                    var _check = _typeQuestionService.GetByName(typeQuestionViewModel.Name);
                   
                    // A name match is a conflict only when it belongs to another record: saving ID
                    // 5 with its own name "A" finds ID 5 and passes, but renaming ID 5 to a name
                    // held by ID 7 is refused.
                    if (_check != null && _check.ID != _model.ID)
                    {
                        ViewData["EditError"] = "Đã tồn tại tên loại câu hỏi: " + typeQuestionViewModel.Name;
                        return GridTypeQuestionPartial(active);
                    }
                    // Only UpdateDate and UpdateBy are stamped here; CreateDate, CreateBy and
                    // Active are not set by this action.
                    _model.UpdateTypeQuestion(typeQuestionViewModel);
                    _model.UpdateDate = DateTime.Now;
                    _model.UpdateBy = User.Identity.Name;
                    var result = _typeQuestionService.Update(_model);
                    if (result.Status)
                    {
                        return GridTypeQuestionPartial(active);
                    }
                    ViewData["EditError"] = result.Notication;
                    return GridTypeQuestionPartial(active);
                }
                // Reached when no record has the posted ID.
                ViewData["EditError"] = "Không tồn tại dữ liệu này";
                return GridTypeQuestionPartial(active);

            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridTypeQuestionPartial(active);
            }
        }

        /// <summary>
        /// Unlike EditModesDeletePartial, this passes the id to the service's Delete instead of
        /// clearing Active; what happens to the row is up to the service.
        /// </summary>
        [Authorize]
        public ActionResult RemoveData(int id, bool active)
        {
            try
            {
                var result = _typeQuestionService.Delete(id);
                if (result.Status)
                {
                    return GridTypeQuestionPartial(active);
                }
                ViewData["EditError"] = result.Notication;
                return GridTypeQuestionPartial(active);

            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridTypeQuestionPartial(active);
            }
        }

        [Authorize]
        public ActionResult ActiveData(int id, bool active)
        {
            try
            {
                // If GetById returns null, the assignment below throws and the catch shows that
                // exception's message in the grid.
                var model = _typeQuestionService.GetById(id);
                model.Active = true;
                model.ActiveDate = DateTime.Now;
                model.ActiveBy = User.Identity.Name;
                var result = _typeQuestionService.Update(model);
                if (result.Status)
                {
                    return GridTypeQuestionPartial(active);
                }
                ViewData["EditError"] = result.Notication;
                return GridTypeQuestionPartial(active);
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridTypeQuestionPartial(active);
            }
        }

        /// <summary>
        /// The record stays stored with Active set to false and stamped by ActiveDate and ActiveBy,
        /// so ActiveData can later restore it.
        /// </summary>
        [Authorize]
        public ActionResult EditModesDeletePartial(TypeQuestionViewModel typeQuestionViewModel, bool active)
        {
            try
            {
                var model = _typeQuestionService.GetById(typeQuestionViewModel.ID);
                model.Active = false;
                model.ActiveDate = DateTime.Now;
                model.ActiveBy = User.Identity.Name;
                var result = _typeQuestionService.Update(model);

                if (result.Status)
                {
                    return GridTypeQuestionPartial(active);
                }
                ViewData["EditError"] = result.Notication;
                return GridTypeQuestionPartial(active);
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridTypeQuestionPartial(active);
            }
        }


        #endregion
    }
}
