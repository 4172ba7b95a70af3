/*
 * Gives controllers helpers that run an action or function and turn any exception into a message
 * in ViewBag.GeneralError instead of letting it propagate.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace TELRANOR.Web.Controllers
{
    public class BaseController : Controller
    {
        protected void SafeExecute(Action method)
        {
            try
            {
                method.Invoke();
            }
            catch (Exception e)
            {
                SetErrorText(e.Message);
            }
        }

        /// <summary>
        /// Returns the function's value, or null when it threw.
        /// </summary>
        protected object SafeExecute(Func<object> method)
        {
            try
            {
                return method.Invoke();
            }
            catch (Exception e)
            {
                SetErrorText(e.Message);
            }
            return null;
        }

        protected void SetErrorText(string message)
        {
            ViewBag.GeneralError = message;
        }
    }
}
