/*
 * Renders its section's view for authenticated users, tagging the request with a menu name in
 * ViewBag.
 */
using AutoMapper;
using System;
using System.Web;
using System.Web.Mvc;
namespace TELRANOR.Web.Controllers
{
    public class SongamchatranController : Controller
    {
        private readonly IMapper _mapper;
        public SongamchatranController(IMapper mapper)
        {
            _mapper = mapper;
        }
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "Songamchatran";
            // View() with no name picks the view named after the action, Index, for this
            // controller.
            return View();
        }
    }
}
