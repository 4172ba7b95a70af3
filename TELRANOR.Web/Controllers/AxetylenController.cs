/*
 * Serves the Index view to authenticated users only, passing the menu key Axetylen through
 * ViewBag.Menu; the constructor only stores the injected AutoMapper mapper.
 */
using AutoMapper;
using System;
using System.Web;
using System.Web.Mvc;

namespace TELRANOR.Web.Controllers
{
    public class AxetylenController : Controller
    {
        private readonly IMapper _mapper;
        public AxetylenController(IMapper mapper)
        {
            _mapper = mapper;
        }
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "Axetylen";
            return View();
        }
    }
}
