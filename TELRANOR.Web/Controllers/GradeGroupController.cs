/*
 * Serves the grade-group management grid: every action ends by calling GridGradeGroupPartial with
 * the caller's active flag, so the same partial view is re-rendered after each edit, and any error
 * reaches it through ViewData["EditError"]. Add and update build the name from the number and
 * reject a name or number already used in the same school before saving through the grade-group
 * service. When an update changes the number, the grades under that group are renumbered as well.
 * Removal deletes the record, while ActiveData and EditModesDeletePartial only flip the Active
 * flag and record who did it and when. Exceptions are caught and shown as their message.
 */
using AutoMapper;
using TELRANOR.Model.Models;
using TELRANOR.Service;
using TELRANOR.Web.Infrastructure.Extensions;
using TELRANOR.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace TELRANOR.Web.Controllers
{
    public class GradeGroupController : Controller
    {
        /// <summary>
        /// Services and mapper are supplied through the constructor and used by every action below.
        /// </summary>
        private ISchoolService _schoolService;
        private IGradeGroupService _gradeGroupService;
        private IGradeService _gradeService;
        private readonly IMapper _mapper;

        public GradeGroupController(IGradeGroupService gradeGroupService, IGradeService gradeService, ISchoolService schoolService, IMapper mapper)
        {
            _schoolService = schoolService;
            _gradeGroupService = gradeGroupService;
            _gradeService = gradeService;
            _mapper = mapper;
        }

        /// <summary>
        /// Only marks the current menu and returns the shell view; the grid itself is loaded
        /// through GridGradeGroupPartial.
        /// </summary>
        [Session]
        [Authorize]
        // GET: GradeGroup
        public ActionResult Index()
        {
            ViewBag.Menu = "GradeGroup";
            return View();
        }

        [Authorize]
        public ActionResult GridGradeGroupPartial(bool active)
        {
            // Active schools are put in ViewBag.School whatever the active flag is, so the partial
            // always gets the same school list alongside the groups.
            var school = _schoolService.GetAllByActive(true);
            ViewBag.School = school.ToList();

            // The active flag picks which set of grade groups is listed, and it is passed through
            // unchanged by every action that redraws the grid.
            var model = _gradeGroupService.GetAllByActive(active);

            //AutoMapper
            IEnumerable<GradeGroupViewModel> modelVm = _mapper.Map<IEnumerable<GradeGroup>, IEnumerable<GradeGroupViewModel>>(model);

            // The view name is given explicitly because the other actions call this method
            // directly, and the partial must be found by that name rather than by the calling
            // action's name.
            return PartialView("GridGradeGroupPartial", modelVm);
        }

        [Authorize]
        public ActionResult EditModesAddNewPartial(GradeGroupViewModel gradeGroupViewModel,bool active)
        {
            // On failed binding or validation nothing is saved; the grid is redrawn with a generic
            // error.
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridGradeGroupPartial(active);
            }

            try
            {
                // Any name the client sent is overwritten, so the name always follows from Number:
                // the fixed label followed by the number.
                gradeGroupViewModel.Name = "Khối lớp " + gradeGroupViewModel.Number;
                // Both lookups are scoped to SchoolId, so the same number may exist in different
                // schools. The name check runs first, so a clash reports the name error.
                GradeGroup findByName = _gradeGroupService.GetByNameAndSchool(gradeGroupViewModel.Name, gradeGroupViewModel.SchoolId);
                GradeGroup findByNumber = _gradeGroupService.GetByNumberAndSchool(gradeGroupViewModel.Number, gradeGroupViewModel.SchoolId);
                if (findByName != null)
                {
                    ViewData["EditError"] = "Đã tồn tại tên khối lớp: " + gradeGroupViewModel.Name;
                    return GridGradeGroupPartial(active);
                }
                if (findByNumber != null)
                {
                    ViewData["EditError"] = "Đã tồn tại chữ số khối lớp: " + gradeGroupViewModel.Number;
                    return GridGradeGroupPartial(active);
                }
                GradeGroup gradeGroup = new GradeGroup();
                // The new entity is filled from the view model by the extension method before the
                // audit fields are set, so the values set below are not overwritten by it.
                gradeGroup.UpdateGradeGroup(gradeGroupViewModel);

                // Tracking Update
                gradeGroup.CreateDate = DateTime.Now;
                gradeGroup.CreateBy = User.Identity.Name;
                // New groups always start active.
                gradeGroup.Active = true;

                // The service reports success through Status and gives its message in Notication,
                // which is shown to the user on failure.
                var result = _gradeGroupService.Add(gradeGroup);
                if (result.Status)
                {
                    // If all working 
                    return GridGradeGroupPartial(active);
                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridGradeGroupPartial(active);
                }
            }
            catch (Exception e)
            {
                // Any exception becomes the grid error text instead of an error page.
                ViewData["EditError"] = e.Message;
                return GridGradeGroupPartial(active);
            }
        }
        [Authorize]
        public ActionResult EditModesUpdatePartial(GradeGroupViewModel gradeGroupViewModel,bool active)
        {
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridGradeGroupPartial(active);
            }

            try
            {
                gradeGroupViewModel.Name = "Khối lớp " + gradeGroupViewModel.Number;
                // The stored record is loaded by the posted ID; if none exists the update stops
                // with a not-found message.
                var gradeGroup = _gradeGroupService.GetById(gradeGroupViewModel.ID);
                if (gradeGroup != null)
                {
                    // The stored number is kept before UpdateGradeGroup overwrites it, because it
                    // is the only way to tell afterwards whether the number changed.
                    int lastNumber = gradeGroup.Number;
                    GradeGroup findByName = _gradeGroupService.GetByNameAndSchool(gradeGroupViewModel.Name, gradeGroupViewModel.SchoolId);
                    GradeGroup findByNumber = _gradeGroupService.GetByNumberAndSchool(gradeGroupViewModel.Number, gradeGroupViewModel.SchoolId);
                    // A match on the record itself is allowed, so saving a group without changing
                    // its number does not count as a duplicate.
                    if (findByName != null && findByName.ID != gradeGroup.ID)
                    {
                        ViewData["EditError"] = "Đã tồn tại tên khối lớp: " + gradeGroupViewModel.Name;
                        return GridGradeGroupPartial(active);
                    }
                    if (findByNumber != null && findByNumber.ID != gradeGroup.ID)
                    {
                        ViewData["EditError"] = "Đã tồn tại chữ số khối lớp: " + gradeGroupViewModel.Number;
                        return GridGradeGroupPartial(active);
                    }
                    gradeGroup.UpdateGradeGroup(gradeGroupViewModel);

                    // Tracking Update
                    gradeGroup.UpdateDate = DateTime.Now;
                    gradeGroup.UpdateBy = User.Identity.Name;

                    var result = _gradeGroupService.Update(gradeGroup);
                    if (result.Status)
                    {
                        // Grades are only touched when the number really changed, for example from
                        // 10 to 11; an unchanged number skips this step.
                        if (lastNumber != gradeGroupViewModel.Number)
                        {
                            // Only active grades of this group are renumbered. The group has
                            // already been saved at this point, so a failure here leaves the group
                            // with the new number and reports the error separately.
                            var lisGrade = _gradeService.GetAllByGradeGroup(gradeGroup.ID, true);
                            var resultUpdateGrade = _gradeService.UpdateNumberForGrade(lisGrade, gradeGroupViewModel.Number);
                            if (resultUpdateGrade)
                            {
                                // If all working 
                                return GridGradeGroupPartial(active);
                            }
                            else
                            {
                                ViewData["EditError"] = "Không cập nhật thành công các lớp thuộc khối lớp này";
                                return GridGradeGroupPartial(active);
                            }
                        } else
                        {
                            return GridGradeGroupPartial(active);
                        }
                    }
                    else
                    {
                        ViewData["EditError"] = result.Notication;
                        return GridGradeGroupPartial(active);
                    }
                }
                else
                {
                    ViewData["EditError"] = "Không tồn tại dữ liệu này";
                    return GridGradeGroupPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridGradeGroupPartial(active);
            }
        }

        /// <summary>
        /// Deletes the record through the service, unlike EditModesDeletePartial, which only
        /// deactivates it.
        /// </summary>
        [Authorize]
        public ActionResult RemoveData(int id,bool active)
        {
            try
            {
                var result = _gradeGroupService.Delete(id);
                if (result.Status)
                {
                    // If all working 
                    return GridGradeGroupPartial(active);
                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridGradeGroupPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridGradeGroupPartial(active);
            }
        }

        /// <summary>
        /// Reactivates the record; ActiveDate and ActiveBy record this latest change.
        /// </summary>
        [Authorize]
        public ActionResult ActiveData(int id, bool active)
        {
            try
            {
                var gradeGroup = _gradeGroupService.GetById(id);
                gradeGroup.Active = true;
                gradeGroup.ActiveDate = DateTime.Now;
                gradeGroup.ActiveBy = User.Identity.Name;

                var result = _gradeGroupService.Update(gradeGroup);
                if (result.Status)
                {
                    // If all working 
                    return GridGradeGroupPartial(active);
                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridGradeGroupPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridGradeGroupPartial(active);
            }
        }

        /// <summary>
        /// Deactivates rather than deletes, reusing the ActiveDate and ActiveBy fields, so they
        /// hold whichever toggle happened last.
        /// </summary>
        [Authorize]
        public ActionResult EditModesDeletePartial(GradeGroupViewModel gradeGroupViewModel,bool active)
        {
            try
            {
                var gradeGroup = _gradeGroupService.GetById(gradeGroupViewModel.ID);
                gradeGroup.Active = false;
                gradeGroup.ActiveDate = DateTime.Now;
                gradeGroup.ActiveBy = User.Identity.Name;

                var result = _gradeGroupService.Update(gradeGroup);
                if (result.Status)
                {
                    // If all working 
                    return GridGradeGroupPartial(active);
                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridGradeGroupPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridGradeGroupPartial(active);
            }
        }
    }
}
