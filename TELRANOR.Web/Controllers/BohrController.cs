/*
 * Serves the Index view to signed-in users only, setting ViewBag.Menu to Bohr; the constructor
 * only stores the injected AutoMapper mapper.
 */
using AutoMapper;
using System;
using System.Web;
using System.Web.Mvc;

namespace TELRANOR.Web.Controllers
{
    public class BohrController : Controller
    {
        private readonly IMapper _mapper;
        public BohrController(IMapper mapper)
        {
            _mapper = mapper;
        }
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "Bohr";
            return View();
        }
    }
}
