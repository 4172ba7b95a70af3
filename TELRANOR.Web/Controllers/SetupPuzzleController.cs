/*
 * Runs the editing grid for the puzzles of one session. Index writes the session id into a
 * "SessionId" cookie, and the add and update callbacks read it back to tag new or edited puzzles
 * and to re-render that session's grid. Add and update check that the hint and answer are filled
 * in, then lowercase, trim and pass the answer through RemoveUnicode. They refuse an answer
 * already held by another puzzle and save through the puzzle service. Every outcome re-renders the
 * grid partial, with any message left in ViewData["EditError"]. Delete instead replies with JSON.
 */
using Autofac;
using AutoMapper;
using TELRANOR.Data;
using TELRANOR.Model.Models;
using TELRANOR.Service;
using TELRANOR.Web.Infrastructure.Extensions;
using TELRANOR.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using System.Web.UI;

namespace TELRANOR.Web.Controllers
{
    public class SetupPuzzleController : Controller
    {
        private IPuzzleService _puzzleService;
        private readonly IMapper _mapper;
        /// <summary>
        /// Holds the session id only for the current controller instance; it starts at 0 and is
        /// filled from the cookie by the add and update actions.
        /// </summary>
        private int _sessionId = 0;

        /// <summary>
        /// Used only to read session names; Dispose releases it together with the controller.
        /// </summary>
        private GDDbContext vdc = new GDDbContext();

        public SetupPuzzleController(IPuzzleService puzzleService, IMapper mapper)
        {
            this._puzzleService = puzzleService;
            this._mapper = mapper;
        }

        [Session]
        [Authorize]
        public ActionResult Index(int sessionID)
        {
            try
            {
                var listPuzzle = _puzzleService.GetAllBySession(sessionID);
                var session = vdc.PuzzleSessions.FirstOrDefault(x => x.ID == sessionID);
                // Later grid callbacks carry no session id in their model, so this cookie is how
                // they learn which session they are editing.
                HttpCookie sessionCookie = new HttpCookie("SessionId", sessionID.ToString());
                Response.Cookies.Add(sessionCookie);
                _sessionId = Convert.ToInt32(sessionCookie.Value);
                ViewBag.SessionID = sessionID;
                if (session != null)
                {
                    ViewBag.SessionName = session.SessionName;
                }

                return View();
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return View();
            }

        }

        /// <summary>
        /// Maps the given session's puzzles to view models and renders them with the shared
        /// "GridPuzzlePartital" partial; every add, update and delete path returns through here.
        /// </summary>
        [Authorize]
        public ActionResult GridPuzzleSessionPartital(int ssID)
        {
            try
            {
                var puzzles = _puzzleService.GetAllBySession(ssID);
                var puzzlesVm = _mapper.Map<IEnumerable<Puzzle>, IEnumerable<PuzzleViewModel>>(puzzles);
                return PartialView("GridPuzzlePartital", puzzlesVm);
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                // On failure the error is placed in ViewData and the action's default view is
                // returned instead of the partial.
                return View();
            }

        }

        /// <summary>
        /// Shows active puzzles from the service with no session filter, using the same partial as
        /// the session grid.
        /// </summary>
        [Authorize]
        public ActionResult GridPuzzlePartital()
        {
            try
            {
                var puzzles = _puzzleService.GetAllByActive(true);
                var puzzlesVm = _mapper.Map<IEnumerable<Puzzle>, IEnumerable<PuzzleViewModel>>(puzzles);
                return PartialView("GridPuzzlePartital", puzzlesVm);
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return View();
            }

        }

        [Authorize]
        public ActionResult EditModesAddNewPartial(PuzzleViewModel puzzleViewModel)
        {
            // A missing cookie gives a null string, which Convert.ToInt32 turns into 0, so the
            // grid and the new puzzle would then use session 0.
            _sessionId = Convert.ToInt32(Request.Cookies["SessionId"]?.Value);
            // The hint is checked before the answer, so when both are blank only the hint message
            // is shown.
            if (string.IsNullOrWhiteSpace(puzzleViewModel.Suggest))
            {
                ViewData["EditError"] = "Vui lòng nhập gợi ý.";
                return GridPuzzleSessionPartital(_sessionId);
            }
            else if (string.IsNullOrWhiteSpace(puzzleViewModel.Answer))
            {
                ViewData["EditError"] = "Vui lòng nhập đáp án.";
                return GridPuzzleSessionPartital(_sessionId);
            }
            else
            {
                try
                {
                    if (puzzleViewModel.Answer.Length == 0 && puzzleViewModel.Suggest.Length == 0)
                    {
                        ViewData["EditError"] = "Vui lòng nhập đầy đủ gợi ý và đáp án";
                        return GridPuzzleSessionPartital(_sessionId);
                    }
                    else
                    {

                        // The stored form of the answer: "  Cat " becomes "cat" before
                        // RemoveUnicode runs. Inner spaces are kept here.
                        var answer = FunctionHelper.RemoveUnicode(puzzleViewModel.Answer.ToLower().Trim());                       
                        // Any existing puzzle returned for the normalized answer blocks the
                        // insert, and the message echoes that normalized form.
                        var puzzleDb = _puzzleService.GetByAnswer(answer);
                        if (puzzleDb != null)
                        {
                            ViewData["EditError"] = "Đã tồn tại đáp án này: " + answer;
                            return GridPuzzleSessionPartital(_sessionId);
                        }

                        // The cookie's session id goes onto the view model before UpdatePuzzle
                        // reads it, so the new puzzle lands in the session being edited.
                        puzzleViewModel.SessionID = _sessionId;
                        Puzzle puzzle = new Puzzle();
                        puzzle.UpdatePuzzle(puzzleViewModel);
                        // Set after UpdatePuzzle so the saved answer is always the normalized one,
                        // whatever the raw input was.
                        puzzle.Answer = answer;
                        puzzle.ActiveBy = User.Identity.Name;
                        puzzle.CreateBy = User.Identity.Name;
                        puzzle.Active = true;
                        // The service reports failure through Status and gives its reason in
                        // Notication, which is passed to the grid as the error.
                        var rs = _puzzleService.Add(puzzle);
                        if (rs.Status)
                        {
                            return GridPuzzleSessionPartital(_sessionId);
                        }
                        else
                        {
                            ViewData["EditError"] = rs.Notication;
                            return GridPuzzleSessionPartital(_sessionId);
                        }


                    }

                }
                catch (Exception ex)
                {
                    ViewData["EditError"] = ex.Message;
                    return GridPuzzleSessionPartital(_sessionId);
                }
            }
        }

        /// <summary>
        /// Answers the grid's delete request with a JSON object whose success flag tells whether
        /// the service deleted the puzzle.
        /// </summary>
        [Authorize]
        public ActionResult EditModesDeletePartial(PuzzleViewModel puzzleViewModel)
        {
            try
            {
                var rs = _puzzleService.Delete(puzzleViewModel.ID);
                // A null result from Delete counts as a failure, the same as a false Status.
                if (rs != null && rs.Status)
                {
                    GridPuzzleSessionPartital(_sessionId);
                    return Json(new { success = true, check = rs.Status });
                }

                GridPuzzleSessionPartital(_sessionId);
                return Json(new { success = false, message = "Xoá thất bại." });

            }
            catch (Exception ex)
            {
                GridPuzzleSessionPartital(_sessionId);
                ViewData["EditError"] = ex.Message;

                return Json(new { success = false, message = ex.Message });
            }
        }

        [Authorize]
        public ActionResult EditModesUpdatePartial(PuzzleViewModel puzzleViewModel)
        {
            _sessionId = Convert.ToInt32(Request.Cookies["SessionId"]?.Value);
            if (string.IsNullOrWhiteSpace(puzzleViewModel.Suggest))
            {
                ViewData["EditError"] = "Vui lòng nhập gợi ý.";
                return GridPuzzleSessionPartital(_sessionId);
            }
            else if (string.IsNullOrWhiteSpace(puzzleViewModel.Answer))
            {
                ViewData["EditError"] = "Vui lòng nhập đáp án.";
                return GridPuzzleSessionPartital(_sessionId);
            }
            else
            {
                try
                {
                    if (puzzleViewModel.Answer.Length == 0 && puzzleViewModel.Suggest.Length == 0)
                    {
                        ViewData["EditError"] = "Vui lòng nhập đầy đủ gợi ý và đáp án";
                        return GridPuzzleSessionPartital(_sessionId);
                    }
                    else
                    {
                        // The puzzle is loaded by ID first; when none exists, a not-found message
                        // is shown and nothing is saved.
                        var puzzle = _puzzleService.GetById(puzzleViewModel.ID);
                        if (puzzle != null)
                        {
                            var answer = FunctionHelper.RemoveUnicode(puzzleViewModel.Answer.ToLower().Trim());
                            var puzzleDb = _puzzleService.GetByAnswer(answer);
                            // A match on the puzzle's own ID is allowed, so saving a puzzle with
                            // its answer unchanged is not rejected as a duplicate.
                            if (puzzleDb != null && puzzle.ID != puzzleDb.ID)
                            {
                                ViewData["EditError"] = "Đã tồn tại đáp án này: " + answer;
                                return GridPuzzleSessionPartital(_sessionId);
                            }

                            // The edited puzzle is reassigned to the session held in the cookie.
                            puzzleViewModel.SessionID = _sessionId;
                            puzzle.UpdatePuzzle(puzzleViewModel);
                            // Replaces whatever UpdatePuzzle copied with the normalized answer, as
                            // the add path does.
                            puzzle.Answer = answer;
                            // The update time uses the server's local clock.
                            puzzle.UpdateDate = DateTime.Now;
                            puzzle.UpdateBy = User.Identity.Name;
                            //Save changes
                            var rs = _puzzleService.Update(puzzle);
                            if (rs.Status)
                            {
                                return GridPuzzleSessionPartital(_sessionId);
                            }
                            else
                            {
                                ViewData["EditError"] = rs.Notication;
                                return GridPuzzleSessionPartital(_sessionId);
                            }
                        }
                        else
                        {
                            ViewData["EditError"] = "Không tồn tại dữ liệu này";
                            return GridPuzzleSessionPartital(_sessionId);
                        }


                    }

                }
                catch (Exception ex)
                {
                    ViewData["EditError"] = ex.Message;
                    return GridPuzzleSessionPartital(_sessionId);
                }
            }
        }

        /// <summary>
        /// Disposes the context created with this controller once the framework disposes the
        /// controller.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                vdc.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
