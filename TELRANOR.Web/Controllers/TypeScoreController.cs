/*
 * Maintains score types behind an editable grid in the same way as the other catalogue
 * controllers. GridTypeScorePartial fetches the types whose Active flag equals the requested
 * filter, maps them with AutoMapper and renders the grid partial. Create, edit, reactivate,
 * deactivate and remove each finish by rendering that grid again with the caller's flag, putting
 * any failure text in ViewData["EditError"]. Names must be unique, checked through GetByName
 * before Add or Update, while deactivation only clears Active and RemoveData delegates to the
 * service's Delete.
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
    public class TypeScoreController : Controller
    {
        /// <summary>
        /// Service used for every read and write of score types, assigned once by the constructor.
        /// </summary>
        private ITypeScoreService _typeScoreService;
        private readonly IMapper _mapper;
        public TypeScoreController(ITypeScoreService typeScoreService, IMapper mapper)
        {
            _typeScoreService = typeScoreService;
            _mapper = mapper;
        }

        #region Views
        [Session]
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "TypeScore";
            return View();
        }

        /// <summary>
        /// Shared exit point for every editing action below; passing the same active flag keeps the
        /// grid on the filter the user was viewing.
        /// </summary>
        [Authorize]
        public ActionResult GridTypeScorePartial(bool active)
        {
            var model = _typeScoreService.GetAllByActive(active);
            // Mapping uses whatever configuration the injected IMapper carries for TypeScore to
            // TypeScoreViewModel.
            var TypeScoreViewModel = _mapper.Map<IEnumerable<TypeScore>, IEnumerable<TypeScoreViewModel>>(model);
            return PartialView("GridTypeScorePartial", TypeScoreViewModel);
        }

        /// <summary>
        /// New score types are always stored as active, whatever the grid filter passed in active.
        /// </summary>
        [Authorize]
        public ActionResult EditModesAddNewPartial(TypeScoreViewModel typeScoreViewModel, bool active)
        {
            // Invalid posted data returns the grid with a generic message and never reaches the
            // service.
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridTypeScorePartial(active);
            }
            try
            {
                // A non-null result means the name is taken, and the insert is refused with that
                // name in the message.
                var _check = _typeScoreService.GetByName(typeScoreViewModel.Name);
                if (_check != null)
                {
                    ViewData["EditError"] = "Đã tồn tại tên loại điểm: " + typeScoreViewModel.Name;
                    return GridTypeScorePartial(active);
                }

                // Form values are copied first, then creation audit fields and Active are set, so
                // those assignments take precedence.
                var model = new TypeScore();
                model.UpdateTypeScore(typeScoreViewModel);
                model.CreateDate = DateTime.Now;
                model.CreateBy = User.Identity.Name;
                model.Active = true;

                // A failed Add is signalled by Status false with its reason in Notication, which
                // is shown in the grid.
                var result = _typeScoreService.Add(model);
                if (result.Status)
                {
                    return GridTypeScorePartial(active);
                }
                ViewData["EditError"] = result.Notication;
                return GridTypeScorePartial(active);
            }
            catch (Exception e)
            {
                // Errors are caught and shown as grid text rather than propagated, so the grid
                // callback still gets a partial view.
                ViewData["EditError"] = e.Message;
                return GridTypeScorePartial(active);
            }
        }

        /// <summary>
        /// Updates the record whose ID came with the form; a missing record produces the not-found
        /// message.
        /// </summary>
        [Authorize]
        public ActionResult EditModesUpdatePartial(TypeScoreViewModel typeScoreViewModel, bool active)
        {
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridTypeScorePartial(active);
            }
            try
            {
                var _model = _typeScoreService.GetById(typeScoreViewModel.ID);
                if (_model != null)
                {
                    var _check = _typeScoreService.GetByName(typeScoreViewModel.Name);
                    // The same name is allowed when it belongs to the record being edited:
                    // updating ID 2 named "B" without renaming finds ID 2 and passes, while taking
                    // the name of ID 4 is refused.
                    if (_check != null && _check.ID != _model.ID)
                    {
                        ViewData["EditError"] = "Đã tồn tại tên loại điểm: " + typeScoreViewModel.Name;
                        return GridTypeScorePartial(active);
                    }
                    // Update audit fields are stamped after the form values are copied; creation
                    // fields and Active are not set by this action.
                    _model.UpdateTypeScore(typeScoreViewModel);
                    _model.UpdateDate = DateTime.Now;
                    _model.UpdateBy = User.Identity.Name;
                    var result = _typeScoreService.Update(_model);
                    if (result.Status)
                    {
                        return GridTypeScorePartial(active);
                    }
                    ViewData["EditError"] = result.Notication;
                    return GridTypeScorePartial(active);
                }
                // GetById returned null, so nothing is updated.
                ViewData["EditError"] = "Không tồn tại dữ liệu này";
                return GridTypeScorePartial(active);

            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridTypeScorePartial(active);
            }
        }

        /// <summary>
        /// Calls the service's Delete, unlike EditModesDeletePartial, which keeps the row and
        /// clears Active.
        /// </summary>
        [Authorize]
        public ActionResult RemoveData(int id, bool active)
        {
            try
            {
                var result = _typeScoreService.Delete(id);
                if (result.Status)
                {
                    return GridTypeScorePartial(active);
                }
                ViewData["EditError"] = result.Notication;
                return GridTypeScorePartial(active);

            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridTypeScorePartial(active);
            }
        }

        [Authorize]
        public ActionResult ActiveData(int id, bool active)
        {
            try
            {

                // Reactivation sets Active and stamps ActiveDate and ActiveBy; a null record would
                // make the assignment throw, and the catch turns that into the grid's error text.
                var model = _typeScoreService.GetById(id);
                model.Active = true;
                model.ActiveDate = DateTime.Now;
                model.ActiveBy = User.Identity.Name;
                var result = _typeScoreService.Update(model);
                if (result.Status)
                {
                    return GridTypeScorePartial(active);
                }
                ViewData["EditError"] = result.Notication;
                return GridTypeScorePartial(active);
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridTypeScorePartial(active);
            }
        }

        /// <summary>
        /// Soft delete: the row stays stored with Active false and a fresh ActiveDate and ActiveBy,
        /// and ActiveData can switch it back.
        /// </summary>
        [Authorize]
        public ActionResult EditModesDeletePartial(TypeScoreViewModel typeScoreViewModel, bool active)
        {
            try
            {
                var model = _typeScoreService.GetById(typeScoreViewModel.ID);
                model.Active = false;
                model.ActiveDate = DateTime.Now;
                model.ActiveBy = User.Identity.Name;
                var result = _typeScoreService.Update(model);

                if (result.Status)
                {
                    return GridTypeScorePartial(active);
                }
                ViewData["EditError"] = result.Notication;
                return GridTypeScorePartial(active);
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridTypeScorePartial(active);
            }
        }


        #endregion
    }
}
