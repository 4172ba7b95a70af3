/*
 * Serves the province admin grid. It lists provinces by their active flag and handles grid add,
 * update, soft delete, reactivation and hard delete through IProvinceService. Add and update
 * reject a code or name already used by another province. Every action ends by rerendering
 * GridProvincePartial and reports failures through ViewData["EditError"], not through an HTTP
 * error.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using AutoMapper;
using TELRANOR.Model.Models;
using TELRANOR.Service;
using TELRANOR.Web.Infrastructure.Extensions;
using TELRANOR.Web.Models;

namespace TELRANOR.Web.Controllers
{
    public class ProvinceController : Controller
    {
        //
        // GET: /Province/

        #region Initialize
        private IProvinceService _provinceService;
        private readonly IMapper _mapper;
        public ProvinceController(IProvinceService provinceService, IMapper mapper)
        {
            this._provinceService = provinceService;
            this._mapper = mapper;
        }
        #endregion

        [Session]
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "Province";
            return View();
        }

        /// <summary>
        /// This method has no try/catch. An exception from the service or mapper leaves it, and
        /// when it is called from another action's catch block, that block does not handle it.
        /// </summary>
        [Authorize]
        public ActionResult GridProvincePartial(bool active)
        {
            IEnumerable<Province> provinceModels = _provinceService.GetAllByActive(active);
            IEnumerable<ProvinceViewModel> provinceVM = _mapper.Map<IEnumerable<Province>, IEnumerable<ProvinceViewModel>>(provinceModels);
            return PartialView("GridProvincePartial", provinceVM);
        }

        #region Handler Grid View
        [Authorize]
        public ActionResult EditModesAddNewPartial(ProvinceViewModel provinceViewModel, bool active)
        {
            // ModelState errors stop the request before any lookup.
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridProvincePartial(active);
            }
            try
            {
                var checkProvince = _provinceService.GetByCode(provinceViewModel.Code);
                var checkName = _provinceService.GetByName(provinceViewModel.Name);
                // The name is checked before the code, so when both are taken only the name
                // message is shown.
                if (checkName != null)
                {
                    ViewData["EditError"] = "Đã tồn tại tên tỉnh thành: " + provinceViewModel.Name;
                    return GridProvincePartial(active);
                }
                if (checkProvince != null)
                {
                    ViewData["EditError"] = "Đã tồn tại mã tỉnh thành: " + provinceViewModel.Code;
                    return GridProvincePartial(active);
                }
                var province = new Province();
                province.UpdateProvince(provinceViewModel);
                // CreateDate, CreateBy and Active are set after UpdateProvince, so these are the
                // values saved whatever UpdateProvince assigned. A new province is always stored
                // as active.
                province.CreateDate = DateTime.Now;
                province.CreateBy = User.Identity.Name;
                province.Active = true;
                var result = _provinceService.Add(province);
                if (result.Status)
                {
                    return GridProvincePartial(active);
                }
                ViewData["EditError"] = result.Notication;
                return GridProvincePartial(active);
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return GridProvincePartial(active);
            }
        }
        [Authorize]
        public ActionResult EditModesUpdatePartial(ProvinceViewModel provinceViewModel, bool active)
        {
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridProvincePartial(active);
            }
            try
            {
                var province = _provinceService.GetById(provinceViewModel.ID);
                if (province != null)
                {
                    var check = _provinceService.GetByCode(provinceViewModel.Code);
                    var checkName = _provinceService.GetByName(provinceViewModel.Name);
                    // A duplicate counts only when it belongs to a different ID, so saving a
                    // province with its own unchanged code and name passes. Here the code is
                    // checked before the name, the reverse of the add action.
                    if (check != null && check.ID != province.ID)
                    {
                        ViewData["EditError"] = "Đã tồn tại mã tỉnh thành: " + provinceViewModel.Code;
                        return GridProvincePartial(active);
                    }
                    if (checkName != null && checkName.ID != province.ID)
                    {
                        ViewData["EditError"] = "Đã tồn tại tên tỉnh thành: " + provinceViewModel.Name;
                        return GridProvincePartial(active);
                    }
                    province.UpdateProvince(provinceViewModel);
                    // The update stamps are set after UpdateProvince for the same reason as the
                    // create stamps.
                    province.UpdateDate = DateTime.Now;
                    province.UpdateBy = User.Identity.Name;
                    var result = _provinceService.Update(province);
                    if (result.Status)
                    {
                        return GridProvincePartial(active);
                    }
                    ViewData["EditError"] = result.Notication;
                    return GridProvincePartial(active);
                }
                ViewData["EditError"] = "Không tồn tại dữ liệu này";
                return GridProvincePartial(active);
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return GridProvincePartial(active);
            }
        }

        /// <summary>
        /// Hard delete by id through the service with no existence check here. The service result
        /// decides whether an error message is shown.
        /// </summary>
        [Authorize]
        public ActionResult RemoveData(int id, bool active)
        {
            try
            {
                var result = _provinceService.Delete(id);
                if (result.Status)
                {
                    return GridProvincePartial(active);
                }
                ViewData["EditError"] = result.Notication;
                return GridProvincePartial(active);
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return GridProvincePartial(active);
            }
        }
        /// <summary>
        /// Reactivates the province and stamps ActiveDate and ActiveBy. Unlike the file
        /// controller's version, it does not set UpdateBy. A null from GetById throws and is
        /// reported through EditError.
        /// </summary>
        [Authorize]
        public ActionResult ActiveData(int id, bool active)
        {
            try
            {
                var province = _provinceService.GetById(id);
                province.Active = true;
                province.ActiveDate = DateTime.Now;
                province.ActiveBy = User.Identity.Name;
                var result = _provinceService.Update(province);
                if (result.Status)
                {
                    return GridProvincePartial(active);
                }
                ViewData["EditError"] = result.Notication;
                return GridProvincePartial(active);
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return GridProvincePartial(active);
            }
        }
        /// <summary>
        /// Soft delete: sets Active to false and stamps ActiveDate and ActiveBy, leaving the row in
        /// place. RemoveData is the action that deletes it.
        /// </summary>
        [Authorize]
        public ActionResult EditModesDeletePartial(ProvinceViewModel provinceViewModel, bool active)
        {
            try
            {
                var province = _provinceService.GetById(provinceViewModel.ID);
                province.Active = false;
                province.ActiveDate = DateTime.Now;
                province.ActiveBy = User.Identity.Name;
                var result = _provinceService.Update(province);
                if (result.Status)
                {
                    return GridProvincePartial(active);
                }
                ViewData["EditError"] = result.Notication;
                return GridProvincePartial(active);
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return GridProvincePartial(active);
            }
        }
        #endregion
    }
}
