/*
 * Maintains wards, each tied to a district, behind an editable grid. GridWardPartial loads the
 * wards whose Active flag matches the filter along with the active districts, maps the wards to
 * view models and renders the grid. Each editing action ends by re-rendering that grid with the
 * same flag and reports failures through ViewData["EditError"]. Create and edit require a code no
 * other ward uses and a name not used by another ward looked up with the same DistrictId.
 * Deactivation and reactivation flip Active with ActiveDate and ActiveBy stamps, and RemoveData
 * calls the service's Delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using TELRANOR.Web.Models;
using AutoMapper;
using TELRANOR.Service;
using TELRANOR.Model.Models;
using TELRANOR.Web.Infrastructure.Extensions;

namespace TELRANOR.Web.Controllers
{
    public class WardController : Controller
    {
        /// <summary>
        /// Ward service for lookups, uniqueness checks and writes; the district service below is
        /// used only to fill the grid's district list.
        /// </summary>
        private IWardService _wardService;
        private IDistrictService _districtService;
        private readonly IMapper _mapper;
        public WardController(IDistrictService districtService, IWardService wardService, IMapper mapper)
        {
            _wardService = wardService;
            _districtService = districtService;
            _mapper = mapper;
        }

        #region Views
        [Session]
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "Ward";
            return View();
        }

        [Authorize]
        public ActionResult GridWardPartial(bool active)
        {
            // Wards follow the requested filter, but districts are always fetched with Active
            // true, independent of that filter.
            var model = _wardService.GetAllByActive(active);
            var modelDistrict = _districtService.GetAllByActive(true);
            // ToList copies the districts into a List before it is put in ViewBag.District for the
            // grid view.
            ViewBag.District = modelDistrict.ToList();
            var WardViewModel = _mapper.Map<IEnumerable<Ward>, IEnumerable<WardViewModel>>(model);
            return PartialView("GridWardPartial", WardViewModel);

        }

        /// <summary>
        /// New wards are always saved as active; the active argument only picks which grid is
        /// re-rendered.
        /// </summary>
        [Authorize]
        public ActionResult EditModesAddNewPartial(WardViewModel wardViewModel, bool active)
        {
            // Invalid posted data returns the grid with a generic message before any lookup.
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridWardPartial(active);
            }
            try
            {
                // Both lookups run before either is tested, and the name check comes first, so a
                // form repeating both an existing name and an existing code reports only the name.
                var _check = _wardService.GetByCode(wardViewModel.Code);
                // The name is looked up together with DistrictId, so the same name under district
                // 1 and district 2 passes, while a repeat within one district is refused.
                var _checkName = _wardService.GetByNameAndDistrict(wardViewModel.Name, wardViewModel.DistrictId);
                if (_checkName != null)
                {
                    ViewData["EditError"] = "Đã tồn tại tên quận huyện: " + wardViewModel.Name;
                    return GridWardPartial(active);
                }
                if (_check != null)
                {
                    ViewData["EditError"] = "Đã tồn tại mã quận huyện: " + wardViewModel.Code;
                    return GridWardPartial(active);
                }
                // Form values are copied first, then the creation audit fields and Active are set,
                // so those assignments take precedence.
                var model = new Ward();
                model.UpdateWard(wardViewModel);
                model.CreateDate = DateTime.Now;
                model.CreateBy = User.Identity.Name;
                model.Active = true;

                // Status false with a Notication message marks a failed Add; the message is shown
                // in the grid.
                var result = _wardService.Add(model);
                if (result.Status)
                {
                    return GridWardPartial(active);
                }
                ViewData["EditError"] = result.Notication;
                return GridWardPartial(active);
            }
            catch (Exception e)
            {
                // Exceptions become grid error text instead of propagating, so the client still
                // receives the grid partial.
                ViewData["EditError"] = e.Message;
                return GridWardPartial(active);
            }
        }

        /// <summary>
        /// Edits the ward found by the posted ID, applying the same code and name rules as creation
        /// but ignoring matches on the ward itself.
        /// </summary>
        [Authorize]
        public ActionResult EditModesUpdatePartial(WardViewModel wardViewModel, bool active)
        {
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridWardPartial(active);
            }
            try
            {
                var _model = _wardService.GetById(wardViewModel.ID);
                if (_model != null)
                {
                    var _check = _wardService.GetByCode(wardViewModel.Code);
                    var _checkName = _wardService.GetByNameAndDistrict(wardViewModel.Name, wardViewModel.DistrictId);
                    // Unlike creation, the code conflict is reported before the name conflict
                    // here. A match on the edited ward is not a conflict: ward 3 keeping its code
                    // passes, while taking the code of ward 9 is refused.
                    if (_check != null && _check.ID != _model.ID)
                    {
                        ViewData["EditError"] = "Đã tồn tại mã quận huyện: " + wardViewModel.Code;
                        return GridWardPartial(active);
                    }
                    // The name rule uses the lookup by name and DistrictId, so moving ward 3 into
                    // a district where ward 9 has the same name is refused.
                    if (_checkName != null && _checkName.ID != _model.ID)
                    {
                        ViewData["EditError"] = "Đã tồn tại tên quận huyện: " + wardViewModel.Name;
                        return GridWardPartial(active);
                    }
                    // Only UpdateDate and UpdateBy are stamped; creation fields and Active are not
                    // set by this action.
                    _model.UpdateWard(wardViewModel);
                    _model.UpdateDate = DateTime.Now;
                    _model.UpdateBy = User.Identity.Name;
                    var result = _wardService.Update(_model);
                    if (result.Status)
                    {
                        return GridWardPartial(active);
                    }
                    ViewData["EditError"] = result.Notication;
                    return GridWardPartial(active);
                }
                // No ward has the posted ID, so nothing is written.
                ViewData["EditError"] = "Không tồn tại dữ liệu này";
                return GridWardPartial(active);

            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridWardPartial(active);
            }
        }

        /// <summary>
        /// Calls the service's Delete, whereas EditModesDeletePartial keeps the ward stored and
        /// only clears Active.
        /// </summary>
        [Authorize]
        public ActionResult RemoveData(int id, bool active)
        {
            try
            {
                var result = _wardService.Delete(id);
                if (result.Status)
                {
                    return GridWardPartial(active);
                }
                ViewData["EditError"] = result.Notication;
                return GridWardPartial(active);

            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridWardPartial(active);
            }
        }

        [Authorize]
        public ActionResult ActiveData(int id, bool active)
        {
            try
            {
                // Reactivates the ward with fresh ActiveDate and ActiveBy stamps; a null lookup
                // would make the assignment throw, and the catch shows its message.
                var model = _wardService.GetById(id);
                model.Active = true;
                model.ActiveDate = DateTime.Now;
                model.ActiveBy = User.Identity.Name;
                var result = _wardService.Update(model);
                if (result.Status)
                {
                    return GridWardPartial(active);
                }
                ViewData["EditError"] = result.Notication;
                return GridWardPartial(active);
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridWardPartial(active);
            }
        }

        /// <summary>
        /// Soft delete: the ward keeps its row with Active false, so ActiveData can restore it.
        /// </summary>
        [Authorize]
        public ActionResult EditModesDeletePartial(WardViewModel wardViewModel, bool active)
        {
            try
            {
                var model = _wardService.GetById(wardViewModel.ID);
                model.Active = false;
                model.ActiveDate = DateTime.Now;
                model.ActiveBy = User.Identity.Name;
                var result = _wardService.Update(model);

                if (result.Status)
                {
                    return GridWardPartial(active);
                }
                ViewData["EditError"] = result.Notication;
                return GridWardPartial(active);
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridWardPartial(active);
            }
        }


        #endregion
    }
}
