using System.Web.Mvc;
using System.Web.Routing;

namespace TELRANOR.Web
{
    /// <summary>Sends a request whose Session holds no signed-in employee back to Account/SignIn.</summary>
    public class SessionAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // A missing Session also counts as signed out, because Get then gives null.
            if (SessionHelper.Information == null)
            {
                filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary(new { controller = "Account", action = "SignIn" }));
                return;
            }
            base.OnActionExecuting(filterContext);
        }
    }
}
