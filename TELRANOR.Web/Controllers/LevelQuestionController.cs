/*
 * Serves an admin grid of level questions. Index renders the page shell, and every other action
 * ends by calling GridLevelQuestionPartial, which reloads level questions filtered by the caller's
 * active flag and returns the grid partial. Add, update, activate, deactivate and remove change a
 * record through ILevelQuestionService. Any failure is written to ViewData["EditError"] before the
 * grid is re-rendered, so the grid comes back whether or not the change succeeded. Create and
 * update first reject a name already used within the same type.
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
    public class LevelQuestionController : Controller
    {
        private ILevelQuestionService _levelQuestionService;
        private ITypeQuestionService _typeQuestionService;
        private readonly IMapper _mapper;
        /// <summary>
        /// All three dependencies are supplied by the caller; no action creates its own.
        /// </summary>
        public LevelQuestionController(ILevelQuestionService levelQuestionService, ITypeQuestionService typeQuestionService
            , IMapper mapper)
        {
            _levelQuestionService = levelQuestionService;
            _typeQuestionService = typeQuestionService;
            _mapper = mapper;
        }
        [Session]
        [Authorize]
        public ActionResult Index()
        {
            // Only the menu key is set here; grid rows are loaded by GridLevelQuestionPartial, not
            // by this action.
            ViewBag.Menu = "LevelQuestion";
            return View();
        }
        [Authorize]
        public ActionResult GridLevelQuestionPartial(bool active)
        {
            // active selects which rows are listed, e.g. false lists the deactivated level
            // questions.
            var model = _levelQuestionService.GetAllByActive(active);
            // The type lookup always uses active types, whatever the grid filter, and is
            // materialized with ToList before going into ViewBag.
            var typeQuestions = _typeQuestionService.GetAllByActive(true);

            ViewBag.TypeQuestion = typeQuestions.ToList();

            var modelVm = _mapper.Map<IEnumerable<LevelQuestion>, IEnumerable<LevelQuestionViewModel>>(model);
            return PartialView("GridLevelQuestionPartial", modelVm);
        }
        [Authorize]
        public ActionResult EditModesAddNewPartial(LevelQuestionViewModel levelQuestionViewModel, bool active)
        {
            // An invalid model still returns the grid, so the inline editor shows the message
            // instead of an error page.
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridLevelQuestionPartial(active);
            }

            try
            {
                // Uniqueness is per name within a type, so the same name under a different TypeId
                // passes this check.
                var check = _levelQuestionService.GetByNameAndType(levelQuestionViewModel.Name, levelQuestionViewModel.TypeId);
                if(check != null)
                {
                    ViewData["EditError"] = "Đã tồn tại tên độ khó: " + levelQuestionViewModel.Name;
                    return GridLevelQuestionPartial(active);
                }    
                else
                {
                    var dataAdd = new LevelQuestion();
                    // Audit fields and Active are assigned after the view-model values are
                    // applied, so these later assignments are what gets saved.
                    dataAdd.UpdateLevelQuestion(levelQuestionViewModel);
                    dataAdd.CreateDate = DateTime.Now;
                    dataAdd.CreateBy = User.Identity.Name;
                    // New records always start active, even when added while the grid shows
                    // inactive rows, in which case the refreshed grid will not list them.
                    dataAdd.Active = true;
                    var rs = _levelQuestionService.Add(dataAdd);
                    // A false Status means the service rejected the change, and Notication carries
                    // the message shown in the grid.
                    if (rs.Status)
                    {
                        return GridLevelQuestionPartial(active);
                    }
                    else
                    {
                        ViewData["EditError"] = rs.Notication;
                        return GridLevelQuestionPartial(active);
                    }
                } 
            }
            catch (Exception e)
            {
                // Any exception's message is shown to the user in the grid rather than
                // propagating.
                ViewData["EditError"] = e.Message;
                return GridLevelQuestionPartial(active);
            }
        }
        [Authorize]
        public ActionResult EditModesUpdatePartial(LevelQuestionViewModel levelQuestionViewModel, bool active)
        {
            if (!ModelState.IsValid)
            {
                ViewData["EditError"] = "Please, correct all errors.";
                return GridLevelQuestionPartial(active);
            }

            try
            {
                // The stored entity is loaded first so that only the view-model values are applied
                // on top of it; a null result leads to the not-found message below.
                var rsLevelQuestion = _levelQuestionService.GetById(levelQuestionViewModel.ID);
                if (rsLevelQuestion != null)
                {
                    var check = _levelQuestionService.GetByNameAndType(levelQuestionViewModel.Name, levelQuestionViewModel.TypeId);
                    // A match with the same ID is the record being edited, so keeping its own name
                    // is allowed. For example, editing ID 5 named "Hard" in type 2 finds ID 5 and
                    // passes, while finding ID 7 rejects the edit.
                    if(check != null && check.ID != rsLevelQuestion.ID)
                    {
                        ViewData["EditError"] = "Đã tồn tại tên độ khó: " + levelQuestionViewModel.Name;
                        return GridLevelQuestionPartial(active);
                    }
                    else
                    {
                        rsLevelQuestion.UpdateLevelQuestion(levelQuestionViewModel);
                        // Only the Update audit fields are stamped; the Create fields keep their
                        // original values.
                        rsLevelQuestion.UpdateDate = DateTime.Now;
                        rsLevelQuestion.UpdateBy = User.Identity.Name;
                        var rs = _levelQuestionService.Update(rsLevelQuestion);
                        if (rs.Status)
                        {
                            return GridLevelQuestionPartial(active);
                        }
                        else
                        {
                            ViewData["EditError"] = rs.Notication;
                            return GridLevelQuestionPartial(active);
                        }
                    }    
                }
                else
                {
                    ViewData["EditError"] = "Không tồn tại dữ liệu này";
                    return GridLevelQuestionPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridLevelQuestionPartial(active);
            }
        }
        [Authorize]
        public ActionResult RemoveData(int id, bool active)
        {
            try
            {
                // This goes through the service's Delete, unlike EditModesDeletePartial, which
                // only marks the record inactive.
                var rs = _levelQuestionService.Delete(id);
                if (rs.Status)
                {
                    return GridLevelQuestionPartial(active);
                }
                else
                {
                    ViewData["EditError"] = rs.Notication;
                    return GridLevelQuestionPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridLevelQuestionPartial(active);
            }
        }
        [Authorize]
        public ActionResult ActiveData(int id, bool active)
        {
            try
            {
                // There is no null check here; if GetById returns null, setting Active throws and
                // the catch block reports the exception message.
                var data = _levelQuestionService.GetById(id);
                data.Active = true;
                // Activation records ActiveDate and ActiveBy rather than the Update audit fields.
                data.ActiveDate = DateTime.Now;
                data.ActiveBy = User.Identity.Name;
                var rs = _levelQuestionService.Update(data);
                if (rs.Status)
                {
                    return GridLevelQuestionPartial(active);
                }
                else
                {
                    ViewData["EditError"] = rs.Notication;
                    return GridLevelQuestionPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridLevelQuestionPartial(active);
            }
        }
        [Authorize]
        public ActionResult EditModesDeletePartial(LevelQuestionViewModel levelQuestionViewModel, bool active)
        {
            try
            {
                // This is a soft delete: the row is kept but marked inactive, so ActiveData can
                // restore it. With active=true, the refreshed grid no longer lists it.
                var dataUpdDel = _levelQuestionService.GetById(levelQuestionViewModel.ID);
                dataUpdDel.Active = false;
                dataUpdDel.ActiveDate = DateTime.Now;
                dataUpdDel.ActiveBy = User.Identity.Name;
                var rs = _levelQuestionService.Update(dataUpdDel);
                if (rs.Status)
                {
                    return GridLevelQuestionPartial(active);
                }
                else
                {
                    ViewData["EditError"] = rs.Notication;
                    return GridLevelQuestionPartial(active);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridLevelQuestionPartial(active);
            }
        }
	}
}
