/*
 * Serves the grade administration screen: Index renders the page shell, and GridGradePartial
 * renders grades filtered by their active flag, together with the active scholastic and
 * grade-group lists the grid uses. Add and update build each grade's Name from its grade group's
 * Number and the posted Prefix. They then reject the name if it already exists for the same
 * scholastic and grade group. Every action finishes by re-rendering GridGradePartial with the
 * caller's active flag and reports problems through ViewData["EditError"] rather than throwing.
 * Removal takes two forms: RemoveData calls the service's Delete, while EditModesDeletePartial
 * only clears Active, which ActiveData can set again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using TELRANOR.Service;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;
using TELRANOR.Web.Models;
using TELRANOR.Web.Infrastructure.Extensions;
using AutoMapper;

namespace TELRANOR.Web.Controllers
{
    public class GradeController : Controller
    {
        private IScholasticService _scholasticService;
        private IGradeGroupService _gradeGroupService;
        private IGradeService _gradeService;
        private readonly IMapper _mapper;

        public GradeController(
            IGradeService gradeService,
            IGradeGroupService gradeGroupService,
            IScholasticService scholasticService,
            IMapper mapper
        )
        {
            _scholasticService = scholasticService;
            _gradeGroupService = gradeGroupService;
            _gradeService = gradeService;
            _mapper = mapper;
        }

        // GET: Grade
        [Session]
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "Grade";
            return View();
        }

        [Authorize]
        public ActionResult GridGradePartial(bool active)
        {
            // The Scholastic and GradeGroup lookup lists are always limited to active rows. The
            // active parameter filters only the grades themselves.
            var scholastics = _scholasticService.GetAllByActive(true);
            ViewBag.Scholastic = scholastics.ToList();

            var gradeGroups = _gradeGroupService.GetAllByActive(true);
            ViewBag.GradeGroup = gradeGroups.ToList();

            var items = _gradeService.GetAllByActive(active);
            // A single Map call turns the grade sequence into view models using the mapping
            // configured on the injected IMapper.
            var model = _mapper.Map<IEnumerable<Grade>, IEnumerable<GradeViewModel>>(items);
            return PartialView("GridGradePartial", model);
        }

        [Authorize]
        public ActionResult EditModesAddNewPartial(GradeViewModel gradeViewModel, bool active)
        {
            // An invalid model state returns before any service call, with a generic message.
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridGradePartial(active);
            }

            try
            {
                // The grade group must exist before anything else, because its Number feeds both
                // the generated name and grade.Number. A missing group stops here with its own
                // message.
                GradeGroup gradeGroup = _gradeGroupService.GetById(gradeViewModel.GradeGroupId);
                if (gradeGroup == null)
                {
                    ViewData["EditError"] = "Không tồn tại dữ liệu khối lớp";
                    return GridGradePartial(active);
                }

                // The name is computed on the server and overwrites any posted Name. For a group
                // Number of 10 and Prefix "A1" it yields "Lớp 10A1". It is set on the view model
                // before the duplicate check and before UpdateGrade receives that view model.
                gradeViewModel.Name = "Lớp " + gradeGroup.Number + gradeViewModel.Prefix;

                // Uniqueness is checked per scholastic and grade group, so the same generated name
                // can exist under another ScholasticId.
                var checkName = _gradeService.GetByNameAndScholasticGradeGroup(gradeViewModel.Name, gradeViewModel.ScholasticId, gradeViewModel.GradeGroupId);
                if (checkName != null)
                {
                    ViewData["EditError"] = "Đã tồn tại tên lớp: " + gradeViewModel.Name;
                    return GridGradePartial(active);
                }

                var grade = new Grade();
                grade.UpdateGrade(gradeViewModel);
                // Number is copied from the group after UpdateGrade, so the stored value follows
                // the group. The audit fields and Active = true are assigned after that call in
                // the same way.
                grade.Number = gradeGroup.Number;
                grade.CreateDate = DateTime.Now;
                grade.CreateBy = User.Identity.Name;
                grade.Active = true;
                var result = _gradeService.Add(grade);

                // A Status of false carries the service's own Notication text into the grid.
                // Either way, the grid is re-rendered.
                if (result.Status)
                {
                    return GridGradePartial(active);
                }
                else
                {

                    ViewData["EditError"] = result.Notication;
                    return GridGradePartial(active);
                }
            }
            catch (Exception e)
            {
                // Any exception is reduced to its message, and execution continues to the grid
                // render below.
                ViewData["EditError"] = e.Message;
            }

            return GridGradePartial(active);

        }

        [Authorize]
        public ActionResult EditModesUpdatePartial(GradeViewModel gradeViewModel, bool active)
        {
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridGradePartial(active);
            }

            try
            {
                // The grade group is checked before the grade itself is loaded, so an unknown
                // group is reported even when the grade ID is also unknown.
                GradeGroup gradeGroup = _gradeGroupService.GetById(gradeViewModel.GradeGroupId);
                if (gradeGroup == null)
                {
                    ViewData["EditError"] = "Không tồn tại dữ liệu khối lớp";
                    return GridGradePartial(active);
                }

                // The name is regenerated on every update, so changing the group or the Prefix
                // renames the grade.
                gradeViewModel.Name = "Lớp " + gradeGroup.Number + gradeViewModel.Prefix;

                var grade = _gradeService.GetById(gradeViewModel.ID);
                if (grade != null)
                {
                    var checkName = _gradeService.GetByNameAndScholasticGradeGroup(gradeViewModel.Name, gradeViewModel.ScholasticId, gradeViewModel.GradeGroupId);
                    // A name match on the grade's own ID is allowed, so saving with an unchanged
                    // group and Prefix passes. A match on any other ID is rejected.
                    if (checkName != null && checkName.ID != grade.ID)
                    {
                        ViewData["EditError"] = "Đã tồn tại tên lớp: " + gradeViewModel.Name;
                        return GridGradePartial(active);
                    }

                    grade.UpdateGrade(gradeViewModel);
                    // Number is synced to the current group again, so moving a grade to another
                    // group also updates its Number.
                    grade.Number = gradeGroup.Number;
                    grade.UpdateDate = DateTime.Now;
                    grade.UpdateBy = User.Identity.Name;
                    var result = _gradeService.Update(grade);

                    if (result.Status)
                    {
                        return GridGradePartial(active);
                    }
                    else
                    {

                        ViewData["EditError"] = result.Notication;
                        return GridGradePartial(active);
                    }
                }
                else
                {
                    // When no grade has this ID, only the message is set, and control falls
                    // through to the final grid render.
                    ViewData["EditError"] = "Không tồn tại dữ liệu này";
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;

            }

            return GridGradePartial(active);
        }

        /// <summary>
        /// In this controller, RemoveData is the only action restricted to POST requests.
        /// </summary>
        [Authorize]
        [HttpPost]
        public ActionResult RemoveData(int id, bool active)
        {
            try
            {
                // Delete receives the raw ID. A failure comes back as Status false, and its
                // Notication is shown in the grid.
                var result = _gradeService.Delete(id);
                if (result.Status)
                {
                    return GridGradePartial(active);
                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridGradePartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridGradePartial(active);
            }
        }

        [Authorize]
        public ActionResult ActiveData(int id, bool active)
        {
            try
            {
                // Reactivation sets Active along with ActiveDate and ActiveBy and saves through
                // Update. Deactivation below writes the same fields, so they record only the
                // latest change.
                var grade = _gradeService.GetById(id);
                grade.Active = true;
                grade.ActiveDate = DateTime.Now;
                grade.ActiveBy = User.Identity.Name;
                var result = _gradeService.Update(grade);
                if (result.Status)
                {
                    return GridGradePartial(active);
                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridGradePartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridGradePartial(active);
            }
        }

        [Authorize]
        public ActionResult EditModesDeletePartial(GradeViewModel gradeViewModel, bool active)
        {
            try
            {
                // Deactivation keeps the row and only sets Active to false through Update, so
                // ActiveData can restore it later.
                var grade = _gradeService.GetById(gradeViewModel.ID);
                grade.Active = false;
                grade.ActiveDate = DateTime.Now;
                grade.ActiveBy = User.Identity.Name;
                var result = _gradeService.Update(grade);
                if (result.Status)
                {
                    return GridGradePartial(active);
                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridGradePartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridGradePartial(active);
            }
        }
    }
}
