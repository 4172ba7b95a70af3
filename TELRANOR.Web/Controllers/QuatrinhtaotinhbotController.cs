/*
 * Renders the Quatrinhtaotinhbot page for signed-in users only, and sets ViewBag.Menu to the
 * page's name so the layout can read it.
 */
using TELRANOR.Data;
using TELRANOR.Service;
using System;
using System.Web;
using System.Web.Mvc;

namespace TELRANOR.Web.Controllers
{
    public class QuatrinhtaotinhbotController : Controller
    {
        private readonly AutoMapper.IMapper _mapper;
        public QuatrinhtaotinhbotController(AutoMapper.IMapper mapper)
        {
            _mapper = mapper;
        }
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "Quatrinhtaotinhbot";
            return View();
        }
    }
}
