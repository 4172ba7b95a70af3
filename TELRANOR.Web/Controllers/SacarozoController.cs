/*
 * Renders the Sacarozo page for signed-in users only, and sets ViewBag.Menu to the page's name so
 * the layout can read it.
 */
using TELRANOR.Data;
using TELRANOR.Service;
using System;
using System.Web;
using System.Web.Mvc;

namespace TELRANOR.Web.Controllers
{
    public class SacarozoController : Controller
    {
        private readonly AutoMapper.IMapper _mapper;
        public SacarozoController(AutoMapper.IMapper mapper)
        {
            _mapper = mapper;
        }
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "Sacarozo";
            return View();
        }
    }
}
