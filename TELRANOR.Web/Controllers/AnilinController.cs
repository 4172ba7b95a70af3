/*
 * Serves the Index view to signed-in users only, setting ViewBag.Menu to Anilin; the constructor
 * only stores the injected AutoMapper mapper.
 */
using AutoMapper;
using System;
using System.Web;
using System.Web.Mvc;

namespace TELRANOR.Web.Controllers
{
    public class AnilinController : Controller
    {
        private readonly IMapper _mapper;
        public AnilinController(IMapper mapper)
        {
            _mapper = mapper;
        }
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "Anilin";
            return View();
        }
    }
}
