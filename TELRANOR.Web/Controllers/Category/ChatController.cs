/*
 * Serves a chat page to signed-in users. The GET action shows an empty form. The POST action wraps
 * the search text in a customer request, awaits generated ad content from the injected product
 * service, and puts the question and the first answer into the ViewBag. Any exception from that
 * call is shown on the same view through ViewData["EditError"].
 */
using AutoMapper;
using TELRANOR.Service.Category;
using TELRANOR.Web.Controllers;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace TELRANOR.Web.Controllers.Category
{
    public class ChatController : Controller
    {
        private readonly IADProductService _adProduct;
        private readonly AutoMapper.IMapper _mapper;

        public ChatController(AutoMapper.IMapper mapper,
                              IADProductService adProduct)
        {
            _mapper = mapper;
            _adProduct = adProduct;
        }

        [Authorize]
        public ActionResult Index()
        {
            ViewBag.Menu = "Chat";
            return View();
        }

        // POST: Chat/Index
        [Authorize]
        [HttpPost]
        public async Task<ActionResult> Index(string search)
        {
            try
            {
                var request = new TELRANOR.Model.Models.ChatAI.CustomerRequestModel()
                {
                    Message = search
                };
                var response = await _adProduct.GenerateAdContent(request);
                ViewBag.Text = request.Message;
                // Only the first element of ADContent is shown; an empty list throws here and
                // falls through to the catch block.
                ViewBag.Answer = response.ADContent[0].ToString();
                return View();
            }
            catch(Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return View();
            }
        }
    }
}
