/*
 * Serves the school-year management grid: each action ends by calling GridScholasticPartial with
 * the caller's active flag, and errors reach that partial view through ViewData["EditError"]. Add
 * and update build the name from the years of FromTime and ToTime. They require FromTime to be
 * strictly earlier than ToTime, and they reject a name or time range already in use before saving
 * through the scholastic service. Unlike grade groups, these checks are not limited to a school.
 * Removal deletes the record, while ActiveData and EditModesDeletePartial only flip the Active
 * flag and record who did it and when.
 */
using AutoMapper;
using TELRANOR.Model.Models;
using TELRANOR.Service;
using TELRANOR.Web.Infrastructure.Extensions;
using TELRANOR.Web.Models;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace TELRANOR.Web.Controllers
{
    public class ScholasticController : Controller
    {
        /// <summary>
        /// The service and mapper come from the constructor and are shared by all actions.
        /// </summary>
        private IScholasticService _scholasticService;
        private readonly IMapper _mapper;

        public ScholasticController(IScholasticService scholasticService, IMapper mapper)
        {
            _scholasticService = scholasticService;
            _mapper = mapper;
        }

        [Session]
        [Authorize]
        // GET: Scholastic
        public ActionResult Index()
        {
            // Sets the menu marker for the layout; the grid is loaded separately through
            // GridScholasticPartial.
            ViewBag.Menu = "Scholastic";
            return View();
        }
        [Authorize]
        public ActionResult GridScholasticPartial(bool active)
        {
            // The active flag selects which set of school years is listed and is passed unchanged
            // by each action that redraws the grid.
            var model = _scholasticService.GetAllByActive(active);

            //AutoMapper
            IEnumerable<ScholasticViewModel> modelVm = _mapper.Map<IEnumerable<Scholastic>, IEnumerable<ScholasticViewModel>>(model);

            // The view name is given explicitly because other actions call this method directly.
            return PartialView("GridScholasticPartial", modelVm);
        }
        [Authorize]
        public ActionResult EditModesAddNewPartial(ScholasticViewModel scholasticViewModel,bool active)
        {
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridScholasticPartial(active);
            }

            try
            {
                // Any posted name is replaced by the fixed label followed by the start year, a
                // dash, and the end year, so two ranges within the same pair of years get the same
                // name.
                scholasticViewModel.Name = "Năm học " + scholasticViewModel.FromTime.Year.ToString() + " - " + scholasticViewModel.ToTime.Year.ToString();
                // Compare returns zero for equal times, so this rejects an end that is equal to or
                // earlier than the start.
                if(DateTime.Compare(scholasticViewModel.FromTime, scholasticViewModel.ToTime) > -1)
                {
                    ViewData["EditError"] = "Thời gian bắt đầu phải nhỏ hơn thời gian kết thúc: " + scholasticViewModel.FromTime.ToString("dd/MM/yyyy") + ' ' + "-" + ' ' + scholasticViewModel.ToTime.ToString("dd/MM/yyyy");
                    return GridScholasticPartial(active);
                }
                else
                {
                    // The time lookup runs before the name check but is only used after it, so a
                    // name clash is reported first.
                    var getTime = _scholasticService.GetByTime(scholasticViewModel.FromTime, scholasticViewModel.ToTime);
                    if(_scholasticService.GetByName(scholasticViewModel.Name) != null)
                    {
                        ViewData["EditError"] = "Đã tồn tại tên năm học: " + scholasticViewModel.Name;
                        return GridScholasticPartial(active);
                    }
                    if(getTime != null)
                    {
                        ViewData["EditError"] = "Đã tồn tại thời gian năm học: " + scholasticViewModel.FromTime.ToString("dd/MM/yyyy") + ' ' + "-" + ' ' + scholasticViewModel.ToTime.ToString("dd/MM/yyyy");
                        return GridScholasticPartial(active);
                    }
                    else
                    {
                        Scholastic scholastic = new Scholastic();
                        scholastic.UpdateScholastic(scholasticViewModel);

                        // Tracking Update
                        scholastic.CreateDate = DateTime.Now;
                        scholastic.CreateBy = User.Identity.Name;
                        // New school years always start active, and CreateBy takes the signed-in
                        // user's name.
                        scholastic.Active = true;

                        var result = _scholasticService.Add(scholastic);
                        if (result.Status)
                        {
                            // If all working 
                            return GridScholasticPartial(active);
                        }
                        else
                        {
                            ViewData["EditError"] = result.Notication;
                            return GridScholasticPartial(active);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception becomes the grid error text instead of an error page.
                ViewData["EditError"] = e.Message;
                return GridScholasticPartial(active);
            }
        }

        [Authorize]
        public ActionResult EditModesUpdatePartial(ScholasticViewModel scholasticViewModel,bool active)
        {
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridScholasticPartial(active);
            }

            try
            {
                scholasticViewModel.Name = "Năm học " + scholasticViewModel.FromTime.Year.ToString() + " - " + scholasticViewModel.ToTime.Year.ToString();
                // Date order is checked before the record is even loaded, so an invalid range
                // fails without a lookup.
                if (DateTime.Compare(scholasticViewModel.FromTime, scholasticViewModel.ToTime) > -1)
                {
                    ViewData["EditError"] = "Thời gian bắt đầu phải nhỏ hơn thời gian kết thúc: " + scholasticViewModel.FromTime.ToString("dd/MM/yyyy") + ' ' + "-" + ' ' + scholasticViewModel.ToTime.ToString("dd/MM/yyyy");
                    return GridScholasticPartial(active);
                }
                // The stored record is found by the posted ID; a missing record ends with a
                // not-found message.
                var scholastic = _scholasticService.GetById(scholasticViewModel.ID);
                if (scholastic != null)
                {
                    var getTime = _scholasticService.GetByTime(scholasticViewModel.FromTime, scholasticViewModel.ToTime);
                    var getName = _scholasticService.GetByName(scholasticViewModel.Name);
                    // Matches on the record itself are ignored, so saving unchanged dates is
                    // allowed. Here the time clash is checked before the name, the reverse of the
                    // order used when adding.
                    if(getTime != null && getTime.ID != scholastic.ID)
                    {
                        ViewData["EditError"] = "Đã tồn tại thời gian năm học: " + scholasticViewModel.FromTime.ToString("dd/MM/yyyy") + ' ' + "-" + ' ' + scholasticViewModel.ToTime.ToString("dd/MM/yyyy");
                        return GridScholasticPartial(active);
                    }
                    if (getName != null && getName.ID != scholastic.ID)
                    {
                        ViewData["EditError"] = "Đã tồn tại tên năm học: " + scholasticViewModel.Name;
                        return GridScholasticPartial(active);
                    }
                    // The stored entity is updated in place from the view model, after the
                    // duplicate checks and before the update audit fields are set.
                    scholastic.UpdateScholastic(scholasticViewModel);

                    // Tracking Update
                    scholastic.UpdateDate = DateTime.Now;
                    scholastic.UpdateBy = User.Identity.Name;

                    // Success comes from Status; on failure the service message in Notication is
                    // shown.
                    var result = _scholasticService.Update(scholastic);
                    if (result.Status)
                    {
                        // If all working 
                        return GridScholasticPartial(active);
                    }
                    else
                    {
                        ViewData["EditError"] = result.Notication;
                        return GridScholasticPartial(active);
                    }
                }
                else
                {
                    ViewData["EditError"] = "Không tồn tại dữ liệu này";
                    return GridScholasticPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridScholasticPartial(active);
            }
        }

        /// <summary>
        /// Deletes the record through the service, while EditModesDeletePartial only deactivates
        /// it.
        /// </summary>
        [Authorize]
        public ActionResult RemoveData(int id,bool active)
        {
            try
            {
                var result = _scholasticService.Delete(id);
                if (result.Status)
                {
                    // If all working 
                    return GridScholasticPartial(active);
                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridScholasticPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridScholasticPartial(active);
            }
        }

        /// <summary>
        /// Reactivates the record; ActiveDate and ActiveBy record this latest toggle.
        /// </summary>
        [Authorize]
        public ActionResult ActiveData(int id,bool active)
        {
            try
            {
                var scholastic = _scholasticService.GetById(id);
                scholastic.Active = true;
                scholastic.ActiveDate = DateTime.Now;
                scholastic.ActiveBy = User.Identity.Name;

                var result = _scholasticService.Update(scholastic);
                if (result.Status)
                {
                    // If all working 
                    return GridScholasticPartial(active);
                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridScholasticPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridScholasticPartial(active);
            }
        }

        /// <summary>
        /// Deactivates instead of deleting, writing to the same ActiveDate and ActiveBy fields that
        /// ActiveData uses.
        /// </summary>
        [Authorize]
        public ActionResult EditModesDeletePartial(ScholasticViewModel scholasticViewModel,bool active)
        {
            try
            {
                var scholastic = _scholasticService.GetById(scholasticViewModel.ID);
                scholastic.Active = false;
                scholastic.ActiveDate = DateTime.Now;
                scholastic.ActiveBy = User.Identity.Name;

                var result = _scholasticService.Update(scholastic);
                if (result.Status)
                {
                    // If all working 
                    return GridScholasticPartial(active);
                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridScholasticPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridScholasticPartial(active);
            }
        }
    }
}
