/*
 * Returns its section's Index view to authenticated users with a menu name set in ViewBag.
 */
using AutoMapper;
using System;
using System.Web;
using System.Web.Mvc;
namespace TELRANOR.Web.Controllers
{
    public class SongamtrongnuocController : Controller
    {
        private readonly IMapper _mapper;
        public SongamtrongnuocController(IMapper mapper)
        {
            // The mapper argument is stored in a readonly field that is assigned only here.
            _mapper = mapper;
        }
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "Songamtrongnuoc";
            return View();
        }
    }
}
