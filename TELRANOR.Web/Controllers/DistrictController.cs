/*
 * Serves the district administration screen: Index renders the page shell, and GridDistrictPartial
 * renders the grid of districts filtered by their active flag, along with the active provinces for
 * lookup. Every add, update, delete, activate and deactivate action ends by calling
 * GridDistrictPartial with the caller's active flag, so the grid is re-rendered under the same
 * filter it was posted from. Problems are not thrown to the client. Validation failures, duplicate
 * checks, service results with Status false and caught exceptions all put a message in
 * ViewData["EditError"] before that grid is rendered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using TELRANOR.Service;
using TELRANOR.Web.Models;
using TELRANOR.Web.Infrastructure.Extensions;
using AutoMapper;

namespace TELRANOR.Web.Controllers
{
    public class DistrictController : Controller
    {
        private IDistrictService _districtService;
        private IProvinceService _provinceService;
        private readonly IMapper _mapper;

        public DistrictController(IProvinceService provinceService, IDistrictService districtService, IMapper mapper)
        {
            _districtService = districtService;
            _provinceService = provinceService;
            _mapper = mapper;
        }

        [Authorize]
        [Session]
        public ActionResult Index()
        {
            ViewBag.Menu = "District";
            return View();
        }

        [Authorize]
        public ActionResult GridDistrictPartial(bool active)
        {
            // Districts follow the requested flag, but ViewBag.Province always gets only active
            // provinces, materialized with ToList so the view receives a concrete list.
            var items = _districtService.GetAllByActive(active);
            var provinces = _provinceService.GetAllByActive(true);
            ViewBag.Province = provinces.ToList();

            // A single Map call converts the whole district sequence to view models, using
            // whatever District-to-DistrictViewModel mapping the injected IMapper carries.
            var model = _mapper.Map<IEnumerable<TELRANOR.Model.Models.District>, IEnumerable<DistrictViewModel>>(items);
            return PartialView("GridDistrictPartial", model);
        }

        [Authorize]
        public ActionResult EditModesAddNewPartial(DistrictViewModel districtViewModel, bool active)
        {
            // An invalid model state stops before any service call, and the grid is re-rendered
            // with a generic message.
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridDistrictPartial(active);
            }

            try
            {
                // Both lookups run before either is tested. When the name and the code are both
                // taken, the name message is the one shown, because it is checked first.
                var check = _districtService.GetByCode(districtViewModel.Code);

                // Name uniqueness is scoped to a province, so the same name under a different
                // ProvinceId passes this check. The code lookup above has no such scope.
                var checkName = _districtService.GetByNameAndProvince(districtViewModel.Name,districtViewModel.ProvinceId);
                if (checkName != null)
                {
                    ViewData["EditError"] = "Đã tồn tại tên quận huyện: " + districtViewModel.Name;
                    return GridDistrictPartial(active);
                }


                if (check != null)
                {
                    ViewData["EditError"] = "Đã tồn tại mã quận huyện: " + districtViewModel.Code;
                    return GridDistrictPartial(active);
                }

                // New districts always start active and carry their creator and creation time.
                // These fields are assigned after UpdateDistrict, so they hold regardless of what
                // that call sets.
                var district = new TELRANOR.Model.Models.District();
                district.UpdateDistrict(districtViewModel);
                district.CreateDate = DateTime.Now;
                district.CreateBy = User.Identity.Name;
                district.Active = true;
                // Add reports failure through result.Status and result.Notication instead of
                // throwing. Both branches below re-render the same grid and differ only in whether
                // an error message is set.
                var result = _districtService.Add(district);

                if (result.Status)
                {
                    return GridDistrictPartial(active);
                }
                else
                {

                    ViewData["EditError"] = result.Notication;
                    return GridDistrictPartial(active);
                }
            }
            catch (Exception e)
            {
                // Any exception from the lookups or from Add is reduced to its message, which is
                // shown in the grid instead of failing the request.
                ViewData["EditError"] = e.Message;
            }

            return GridDistrictPartial(active);

        }

        [Authorize]
        public ActionResult EditModesUpdatePartial(DistrictViewModel districtViewModel, bool active)
        {
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridDistrictPartial(active);
            }

            try
            {
                // The stored entity is loaded and changed rather than rebuilt. An unknown ID goes
                // to the else branch further down.
                var district = _districtService.GetById(districtViewModel.ID);
                if (district != null)
                {
                    var check = _districtService.GetByCode(districtViewModel.Code);
                    var checkName = _districtService.GetByNameAndProvince(districtViewModel.Name, districtViewModel.ProvinceId);

                    // A match on the district's own ID is not a conflict, so saving without
                    // changing the code or name passes. For example, editing ID 5 when the code
                    // lookup returns ID 5 continues, while a lookup returning ID 7 stops with the
                    // duplicate-code message. Here the code is tested before the name, the reverse
                    // of the add path.
                    if (check != null && check.ID != district.ID)
                    {
                        ViewData["EditError"] = "Đã tồn tại mã quận huyện: " + districtViewModel.Code;
                        return GridDistrictPartial(active);
                    }
                    if (checkName != null && checkName.ID != district.ID)
                    {
                        ViewData["EditError"] = "Đã tồn tại tên quận huyện: " + districtViewModel.Name;
                        return GridDistrictPartial(active);
                    }


                    district.UpdateDistrict(districtViewModel);
                    district.UpdateDate = DateTime.Now;
                    district.UpdateBy = User.Identity.Name;
                    var result = _districtService.Update(district);

                    if (result.Status)
                    {
                        return GridDistrictPartial(active);
                    }
                    else
                    {

                        ViewData["EditError"] = result.Notication;
                        return GridDistrictPartial(active);
                    }
                }
                else
                {
                    // When no district has this ID, only the message is set, and control falls
                    // through to the grid render after the catch.
                    ViewData["EditError"] = "Không tồn tại dữ liệu này";
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;

            }

            return GridDistrictPartial(active);
        }

        [Authorize]
        public ActionResult RemoveData(int id, bool active)
        {
            try
            {
                // Delete receives the raw ID. A failure comes back as Status false, and its
                // Notication is shown in the grid.
                var result = _districtService.Delete(id);
                if (result.Status)
                {
                    return GridDistrictPartial(active);
                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridDistrictPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridDistrictPartial(active);
            }
        }

        [Authorize]
        public ActionResult ActiveData(int id, bool active)
        {
            try
            {
                // Reactivation sets Active along with ActiveDate and ActiveBy and saves through
                // Update. Deactivation writes the same two fields, so they record only the latest
                // change.
                var district = _districtService.GetById(id);
                district.Active = true;
                district.ActiveDate = DateTime.Now;
                district.ActiveBy = User.Identity.Name;
                var result = _districtService.Update(district);
                if (result.Status)
                {
                    return GridDistrictPartial(active);
                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridDistrictPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridDistrictPartial(active);
            }
        }

        [Authorize]
        public ActionResult EditModesDeletePartial(DistrictViewModel districtViewModel, bool active)
        {
            try
            {
                // Deactivation keeps the row and only sets Active to false through Update, so
                // ActiveData can restore it. RemoveData is the action that calls Delete.
                var district = _districtService.GetById(districtViewModel.ID);
                district.Active = false;
                district.ActiveDate = DateTime.Now;
                district.ActiveBy = User.Identity.Name;
                var result = _districtService.Update(district);
                if (result.Status)
                {
                    return GridDistrictPartial(active);
                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridDistrictPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridDistrictPartial(active);
            }
        }
    }
}
