using System;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Autofac.Integration.Mvc;
using TELRANOR.Data;

namespace TELRANOR.Web
{
    public class MvcApplication : HttpApplication
    {
        /// <summary>
        /// Areas and routes are registered before the database setup, and the container is built
        /// last.
        /// </summary>
        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();
            RouteConfig.RegisterRoutes(RouteTable.Routes);
            // Creates App_Data before the database is set up; does nothing if the folder already
            // exists.
            Directory.CreateDirectory(Server.MapPath("~/App_Data"));
            GDDbContext.EnsureDatabase();
            AutofacConfig.Register();
        }

        protected void Application_EndRequest(object sender, EventArgs e)
        {
            // Ends the Autofac lifetime scope opened for this request.
            AutofacDependencyResolver.EndRequest(HttpContext.Current);
        }
    }
}
