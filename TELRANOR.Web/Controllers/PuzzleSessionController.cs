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
                ViewData["EditError"] = e.Message;
                return PartialView("PuzzleSessionPartial");
            }
        }
        [Authorize]
        public async Task<ActionResult> EditModesUpdatePartial()
        {
            try
            {
                string SessionNameFix = Request.Form["SessionName"];
                string madd = "";
                PuzzleSession Model = new PuzzleSession();

                Model.SessionName = SessionNameFix;

                var rs = _puzzleService.AddSession(Model);
                madd = rs.Notication;

                if (rs.Status)
                    return this.Json(new
                    {
                        action = 0,
                        mss = madd
                    }, JsonRequestBehavior.AllowGet);
                else return this.Json(new
                {
                    action = 1,
                    mss = madd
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
                string sSpId = Request.Form["SessionIdDel"];
                int ssID = int.Parse(sSpId);
                var check = vdc.Puzzles.Where(x => x.SessionID == ssID).ToList();

                var getinfo = _puzzleService.DeleteSessions(ssID);

                if (getinfo != null && getinfo.Status == true)
                {
                    if (check.Count > 0)
                    {
                        _puzzleService.DeleteAllPuzzles(ssID);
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
