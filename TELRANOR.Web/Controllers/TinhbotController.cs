/*
 * Serves one page to signed-in users: Index, guarded by Authorize, sets ViewBag.Menu to "Tinhbot"
 * for the rendered view to read, then returns the action's default view.
 */
using System;
using System.Web;
using System.Web.Mvc;
using TELRANOR.Web.Models;
using AutoMapper;
using TELRANOR.Service;
using TELRANOR.Model.Models;
using TELRANOR.Web.Infrastructure.Extensions;

namespace TELRANOR.Web.Controllers
{
    public class TinhbotController : Controller
    {
        private readonly IMapper _mapper;
        public TinhbotController(IMapper mapper)
        {
            _mapper = mapper;
        }

        #region Views
        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "Tinhbot";
            return View();
        }

        #endregion
    }
}
