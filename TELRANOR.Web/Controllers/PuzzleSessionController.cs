/*
 * Backs an authorized admin page for puzzle sessions. Index renders the page shell, and
 * SessionPartital renders the session list as a partial. Two form-posted actions add or delete a
 * session and answer with JSON. Adding goes through the puzzle service. Deleting first reads the
 * session's puzzles straight from its own database context, then asks the service to delete the
 * session, and removes the puzzles only after that succeeds.
 */
using TELRANOR.Data;
using TELRANOR.Model.Models;
using TELRANOR.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace TELRANOR.Web.Controllers
{
    public class PuzzleSessionController : Controller
    {
        IPuzzleService _puzzleService;
        private readonly AutoMapper.IMapper _mapper;
        /// <summary>
        /// A context held by this controller, queried directly rather than through the service,
        /// only in the delete action.
        /// </summary>
        GDDbContext vdc = new GDDbContext();
        public PuzzleSessionController(IPuzzleService puzzleService, AutoMapper.IMapper mapper)
        {
            _puzzleService = puzzleService;
            _mapper = mapper;
        }
        // GET: PuzzleSession
        [Session]
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "PuzzleSession";
            return View();
        }
        [Authorize]
        public ActionResult SessionPartital()
        {
            try
            {
                var list = _puzzleService.GetAllSession();
                // A null or empty result becomes an empty list, so the partial gets a list rather
                // than null on success.
                if (list != null && list.Any())
                {
                    ViewBag.Session = list.OrderByDescending(x => x.ID).ToList();
                }
                else
                    ViewBag.Session = new List<PuzzleSession>();
                return PartialView("PuzzleSessionPartial");
            }
            catch (Exception e)
            {
                // On failure the exception text goes to ViewData, and the same partial is returned
                // without ViewBag.Session being set.
                ViewData["EditError"] = e.Message;
                return PartialView("PuzzleSessionPartial");
            }
        }
        [Authorize]
        public async Task<ActionResult> EditModesUpdatePartial()
        {
            try
            {
                string sessionName = Request.Form["SessionName"];
                string message = "";
                PuzzleSession session = new PuzzleSession();

                session.SessionName = sessionName;

                var rs = _puzzleService.AddSession(session);
                message = rs.Notication;

                // Action codes: 0 means the service accepted the name, 1 means it refused with its
                // own notice, and -1 (below) means an exception was thrown.
                if (rs.Status)
                    return this.Json(new
                    {
                        action = 0,
                        mss = message
                    }, JsonRequestBehavior.AllowGet);
                else return this.Json(new
                {
                    action = 1,
                    mss = message
                }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return this.Json(new
                {
                    action = -1,
                    mss = ex.Message
                }, JsonRequestBehavior.AllowGet);
            }
        }
        [Authorize]
        public async Task<ActionResult> EditModesDeletePartial()
        {
            try
            {
                string sessionIdText = Request.Form["SessionIdDel"];
                // int.Parse throws on a missing or non-numeric field; the catch below turns that
                // into result false with the exception message.
                int sessionId = int.Parse(sessionIdText);
                // The puzzles are read before the session is deleted, so the check reflects what
                // was linked to the session at that point.
                var check = vdc.Puzzles.Where(x => x.SessionID == sessionId).ToList();

                var getinfo = _puzzleService.DeleteSessions(sessionId);

                if (getinfo != null && getinfo.Status == true)
                {
                    // If DeleteAllPuzzles throws, the session is already deleted but the response
                    // still reports result false.
                    if (check.Count > 0)
                    {
                        _puzzleService.DeleteAllPuzzles(sessionId);
                    }
                    return this.Json(new { result = true, status = getinfo.Status });
                }
                else
                {
                    return this.Json(new { result = false, Message = "Xoá thất bại." });
                }
            }
            catch (Exception ex)
            {
                return this.Json(new { result = false, Message = ex.Message });
            }
        }
    }
}
