/*
 * Serves the course management grid. Index renders the page, and every other action ends by
 * calling GridCoursePartial, which reloads the active grade groups into ViewBag and maps the
 * courses with the requested active flag into CourseViewModel rows. The add and update actions
 * check that no other course in the same grade group has the name, copy the view model onto a
 * Course entity, stamp the audit fields with the current user and local time, and save through
 * ICourseService. A failure, whether from the service result or a thrown exception, is placed in
 * ViewData["EditError"] before the grid is returned, so the refreshed partial carries the error
 * along with the data.
 */
using TELRANOR.Model.Models;
using TELRANOR.Service;
using TELRANOR.Web.Models;
using TELRANOR.Web.Infrastructure.Extensions;
using System;
using System.Linq;
using System.Web.Mvc;
using AutoMapper;

namespace TELRANOR.Web.Controllers
{
    public class CourseController : Controller
    {
        IGradeGroupService _gradeGroupService;
        ICourseService _courseService;
        IScoreService _scoreService;
        private readonly IMapper _mapper;

        public CourseController(ICourseService courseService, IGradeGroupService gradeGroupService, IScoreService scoreService, IMapper mapper)
        {
            _gradeGroupService = gradeGroupService;
            _courseService = courseService;
            _scoreService = scoreService;
            _mapper = mapper;
        }

        [Authorize, Session]
        public ActionResult Index()
        {
            ViewBag.Menu = "Course";
            return View();
        }
        [Authorize]
        public ActionResult GridCoursePartial(bool active)
        {
            // The grade-group list is always the active groups, whatever active flag the grid was
            // asked for, and the view reads it from ViewBag.GradeGroup.
            var model = _gradeGroupService.GetAllByActive(true);
            ViewBag.GradeGroup = model.ToList();
            var models = _courseService.GetAllByActive(active);
            // The injected IMapper must have a Course to CourseViewModel map configured, since the
            // whole sequence is converted in one call.
            var viewModels = _mapper.Map<System.Collections.Generic.IEnumerable<TELRANOR.Model.Models.Course>, System.Collections.Generic.IEnumerable<CourseViewModel>>(models);
            return PartialView("GridCoursePartial", viewModels);
        }
        [Authorize]
        public ActionResult EditModesAddNewPartial(CourseViewModel courseViewModel, bool active)
        {
            if (ModelState.IsValid)
            {
                try
                {
                    // A non-null match means the name is already taken in that grade group, so the
                    // add stops and the grid is returned with the error set.
                    var model = _courseService.GetByNameAndGradeGroup(courseViewModel.Name, courseViewModel.GradeGroupId);
                    if (model != null)
                    {
                        ViewData["EditError"] = "Đã tồn tại tên môn học: " + courseViewModel.Name;
                        return GridCoursePartial(active);
                    }
                    var newModel = new Course();
                    newModel.UpdateCourse(courseViewModel);
                    newModel.CreateDate = DateTime.Now;
                    newModel.CreateBy = User.Identity.Name;
                    // This is set after UpdateCourse, so a new course starts active no matter what
                    // that copy wrote.
                    newModel.Active = true;
                    var result = _courseService.Add(newModel);
                    if (result.Status == false)
                    {
                        // The service reports failure through Status and Notication instead of
                        // throwing, and this message falls through to the final grid return.
                        ViewData["EditError"] = result.Notication;
                    }
                    else
                    {
                        return GridCoursePartial(active);
                    }
                }
                catch (Exception e)
                {
                    ViewData["EditError"] = e.Message;
                }
            }
            else
            {
                ViewData["EditError"] = "Please, correct all errors.";
            }
            return GridCoursePartial(active);
        }
        [Authorize]
        public ActionResult EditModesUpdatePartial(CourseViewModel courseViewModel, bool active)
        {
            if (ModelState.IsValid)
            {
                try
                {
                    var model = _courseService.GetById(courseViewModel.ID);
                    if (model != null)
                    {
                        var modelByCourseName = _courseService.GetByNameAndGradeGroup(courseViewModel.Name, courseViewModel.GradeGroupId);
                        if (modelByCourseName != null)
                        {
                            // A match on the same record is allowed, so a course can keep its own
                            // name. For example, editing ID 5 named "Math" in group 2 finds ID 5
                            // and passes, while a different course, ID 7, holding that name blocks
                            // the update.
                            if (modelByCourseName.ID != model.ID)
                            {
                                ViewData["EditError"] = "Đã tồn tại tên môn học: " + courseViewModel.Name;
                                return GridCoursePartial(active);
                            }
                        }
                        model.UpdateCourse(courseViewModel);
                        model.UpdateDate = DateTime.Now;
                        model.UpdateBy = User.Identity.Name;
                        var result = _courseService.Update(model);
                        if (result.Status == false)
                        {
                            ViewData["EditError"] = result.Notication;
                        }
                        else
                        {
                            return GridCoursePartial(active);
                        }

                    }
                    else
                    {
                        // Reached when no course has the given ID; the grid is still returned with
                        // the error set.
                        ViewData["EditError"] = "Không tồn tại dữ liệu này";
                    }
                }
                catch (Exception e)
                {
                    ViewData["EditError"] = e.Message;
                }
            }
            else
            {
                ViewData["EditError"] = "Please, correct all errors.";
            }
            return GridCoursePartial(active);
        }
        [Authorize]
        public ActionResult RemoveData(int id, bool active)
        {
            try
            {
                // RemoveData goes through the service's Delete, while EditModesDeletePartial only
                // sets Active to false and calls Update.
                var result = _courseService.Delete(id);
                if (result.Status == false)
                {
                    ViewData["EditError"] = result.Notication;
                }
                else
                {
                    return GridCoursePartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
            }
            return GridCoursePartial(active);
        }

        [Authorize]
        public ActionResult ActiveData(int id, bool active)
        {
            try
            {
                // Reactivation writes the same ActiveDate and ActiveBy fields that deactivation
                // does, so they hold the latest state change in either direction.
                var model = _courseService.GetById(id);
                model.Active = true;
                model.ActiveDate = DateTime.Now;
                model.ActiveBy = User.Identity.Name;
                var result = _courseService.Update(model);
                if (result.Status == false)
                {
                    ViewData["EditError"] = result.Notication;
                }
                else
                {
                    return GridCoursePartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
            }
            return GridCoursePartial(active);
        }
        [Authorize]
        public ActionResult EditModesDeletePartial(CourseViewModel courseViewModel, bool active)
        {
            try
            {
                var model = _courseService.GetById(courseViewModel.ID);
                // The grid's delete action keeps the record and only flags it inactive, so
                // ActiveData can bring it back later.
                model.Active = false;
                model.ActiveDate = DateTime.Now;
                model.ActiveBy = User.Identity.Name;
                var result = _courseService.Update(model);
                if (result.Status == false)
                {
                    ViewData["EditError"] = result.Notication;
                }
                else
                {
                    return GridCoursePartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
            }
            return GridCoursePartial(active);
        }
    }
}
