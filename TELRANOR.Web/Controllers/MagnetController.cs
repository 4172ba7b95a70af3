/*
 * Renders the Index view for authorized users, setting ViewBag.Menu to the Magnet value as the
 * course page does.
 */
using AutoMapper;
using System.Web.Mvc;

namespace TELRANOR.Web.Controllers
{
    public class MagnetController : Controller
    {
        private readonly IMapper _mapper;

        public MagnetController(IMapper mapper)
        {
            _mapper = mapper;
        }

        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "Magnet";
            return View();
        }
    }
}
