/*
 * Serves one section's default view to signed-in users, passing a menu name through ViewBag.
 */
using AutoMapper;
using System;
using System.Web;
using System.Web.Mvc;
namespace TELRANOR.Web.Controllers
{
    public class SongamchatkhiController : Controller
    {
        private readonly IMapper _mapper;
        public SongamchatkhiController(IMapper mapper)
        {
            _mapper = mapper;
        }
        /// <summary>
        /// Only authenticated requests reach Index; others get an unauthorized result instead of
        /// the view.
        /// </summary>
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "Songamchatkhi";
            return View();
        }
    }
}
