/*
 * Builds the puzzle play page for one session. It looks up the session's name through its own
 * database context and loads the session's puzzles through the puzzle service. Spaces are stripped
 * from every answer, and the list is handed to the view only when it is non-empty.
 */
using Autofac;
using AutoMapper;
using TELRANOR.Data;
using TELRANOR.Model.Models;
using TELRANOR.Service;
using TELRANOR.Web.Infrastructure.Extensions;
using TELRANOR.Web.Models;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using System.Web.UI;

namespace TELRANOR.Web.Controllers
{
    public class PuzzleController : Controller
    {
        private IPuzzleService _puzzleService;
        private readonly IMapper _mapper;

        private GDDbContext vdc = new GDDbContext();

        public PuzzleController(IPuzzleService puzzleService, IMapper mapper)
        {
            this._puzzleService = puzzleService;
            this._mapper = mapper;
        }

        [Authorize]
        public ActionResult Index(int sessionID)
        {
            var session = vdc.PuzzleSessions.FirstOrDefault(x => x.ID == sessionID);
            if (session != null)
            {
                ViewBag.SessionNameBF = session.SessionName;
            }

            var puzzles = _puzzleService.GetAllBySession(sessionID).ToList();
            foreach (var item in puzzles)
            {
                // Each answer loses every space before reaching the view, so "ha noi" is shown as
                // "hanoi".
                item.Answer = item.Answer.Replace(" ", "");
            }
            // For a session with no puzzles ViewBag.PuzzleData is never set, so the view reads it
            // as null rather than as an empty list.
            if (puzzles.Count() > 0) {
                ViewBag.PuzzleData = puzzles;
            }
            return View();
        }
    }
}
