/*
 * Serves the Index view to authenticated users only, passing the menu key AceticAcid through
 * ViewBag.Menu; the constructor only stores the injected AutoMapper mapper.
 */
using AutoMapper;
using System;
using System.Web;
using System.Web.Mvc;

namespace TELRANOR.Web.Controllers
{
    public class AceticAcidController : Controller
    {
        private readonly IMapper _mapper;
        public AceticAcidController(IMapper mapper)
        {
            _mapper = mapper;
        }
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "AceticAcid";
            return View();
        }
    }
}
