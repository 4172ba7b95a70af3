/*
 * Serves the Index view to signed-in users only, setting ViewBag.Menu to Benzene; the constructor
 * only stores the injected AutoMapper mapper.
 */
using AutoMapper;
using System;
using System.Web;
using System.Web.Mvc;

namespace TELRANOR.Web.Controllers
{
    public class BenzeneController : Controller
    {
        private readonly IMapper _mapper;
        public BenzeneController(IMapper mapper)
        {
            _mapper = mapper;
        }
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "Benzene";
            return View();
        }
    }
}
