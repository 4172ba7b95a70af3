/*
 * Stands up the web application inside the test process. The static constructor makes System.Web
 * treat the test folder as an application root and registers the routes. Each instance points the
 * app's database context at a new SQLite file, builds the app's Autofac container and installs it
 * as the MVC resolver; because these are static, a new instance replaces them for the whole
 * process. NewRequest swaps HttpContext.Current for a fresh context that inherits session,
 * still-valid cookies and user from the previous one, and Controller resolves a controller and
 * wires it to that context.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using Autofac;
using Autofac.Integration.Mvc;
using Newtonsoft.Json.Linq;
using TELRANOR.Data;
using TELRANOR.Web;

namespace TELRANOR.Tests
{
    /// <summary>A fresh database from Schema.sql and SeedData.sql, the web app's own container, and a real HttpContext.</summary>
    public sealed class TestApp : IDisposable
    {
        /// <summary>
        /// The user name the tests sign in as; SignInAs checks no password on that path.
        /// </summary>
        public const string AdminUser = "admin";
        public const string AdminPassword = "Admin@123";

        /// <summary>
        /// The per-instance SQLite file, which Dispose removes.
        /// </summary>
        private readonly string dbPath;
        public IContainer Container { get; }
        public HttpContext Context { get; private set; }

        static TestApp()
        {
            // the tests run as an ASP.NET application rooted at the test folder, so that System.Web's configuration works
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appId", "telranor-tests");
            // The static constructor runs once per process, so routes go into the global
            // RouteTable once; the UrlHelper made in Controller uses them.
            RouteConfig.RegisterRoutes(RouteTable.Routes);
        }

        public TestApp()
        {
            // A GUID in the name gives each instance its own database file.
            dbPath = Path.Combine(Path.GetTempPath(), "telranor-test-" + Guid.NewGuid().ToString("N") + ".sqlite");
            // Foreign Keys=True makes SQLite enforce the schema's relations, so seed rows must be
            // saved parent first.
            GDDbContext.ConnectionString = "Data Source=" + dbPath + ";Foreign Keys=True;BinaryGUID=False";
            GDDbContext.EnsureDatabase();
            Container = AutofacConfig.Build();
            // The resolver is process-wide, so controllers taken from DependencyResolver.Current
            // come from this instance's container.
            DependencyResolver.SetResolver(new AutofacDependencyResolver(Container));
            // A first context exists before any test code runs, so SignInAs has a Context to set
            // the user on.
            NewRequest();
            // the setting that the site's web.config gives EPPlus (it counts worksheets from 1 otherwise; the imports read Worksheets[0])
            var settings = ConfigurationManager.AppSettings;
            // AppSettings is read-only at run time; clearing its internal IsReadOnly flag by
            // reflection lets the test add the setting.
            typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, false);
            settings["EPPlus:ExcelPackage.Compatibility.IsWorksheets1Based"] = "false";
        }

        /// <summary>Starts a new request: a new HttpContext that keeps the Session and the cookies of the last one.</summary>
        public HttpContext NewRequest(string url = "http://localhost/", IPrincipal user = null)
        {
            // The previous context is ended in the resolver first, so its per-request scope is
            // disposed before the next one starts.
            var previous = Context;
            if (previous != null) AutofacDependencyResolver.EndRequest(previous);
            // HttpRequest takes the query string without its leading '?'.
            var context = new HttpContext(new HttpRequest("", url, new Uri(url).Query.TrimStart('?')), new HttpResponse(new StringWriter()));
            // The session container is kept in Items so the next request can find it; the first
            // request creates one with a 20-minute timeout.
            var session = previous != null
                ? (HttpSessionStateContainer)previous.Items["test.session"]
                : new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            context.Items["test.session"] = session;
            if (previous != null)
            {
                // Cookies that the last response set are sent back unless expired; an Expires of
                // MinValue marks a session cookie, which is kept.
                foreach (string name in previous.Response.Cookies.AllKeys)
                {
                    var cookie = previous.Response.Cookies[name];
                    if (cookie.Expires == DateTime.MinValue || cookie.Expires > DateTime.Now) context.Request.Cookies.Set(new HttpCookie(name, cookie.Value));
                }
                // Cookies the last request carried are passed on as well, unless the last response
                // set them, so a response that expires a cookie removes it.
                foreach (string name in previous.Request.Cookies.AllKeys)
                    if (context.Request.Cookies[name] == null && !previous.Response.Cookies.AllKeys.Contains(name)) context.Request.Cookies.Set(previous.Request.Cookies[name]);
            }
            // An explicit user comes first, then the previous user, and on the first request an
            // anonymous principal with an empty name.
            context.User = user ?? previous?.User ?? new GenericPrincipal(new GenericIdentity(""), new string[0]);
            HttpContext.Current = context;
            Context = context;
            return context;
        }

        /// <summary>Signs a user in for the next request, with the given roles.</summary>
        public void SignInAs(string userName, params string[] roles)
        {
            // A ClaimsIdentity counts as authenticated only with a non-empty authentication type,
            // so this one is authenticated.
            var identity = new ClaimsIdentity("ApplicationCookie");
            identity.AddClaim(new Claim(ClaimTypes.Name, userName));
            foreach (var role in roles) identity.AddClaim(new Claim(ClaimTypes.Role, role));
            // Only the current Context gets the user; NewRequest copies it forward to later
            // requests.
            Context.User = new ClaimsPrincipal(identity);
        }

        /// <summary>The controller from the app's container, set up for the current request.</summary>
        public T Controller<T>() where T : Controller
        {
            var controller = DependencyResolver.Current.GetService<T>();
            var routeData = new RouteData();
            // The route values name the controller without its suffix and the Index action, so
            // route-based helpers have a controller and an action to work from.
            routeData.Values["controller"] = typeof(T).Name.Replace("Controller", "");
            routeData.Values["action"] = "Index";
            var requestContext = new RequestContext(new HttpContextWrapper(Context), routeData);
            controller.ControllerContext = new ControllerContext(requestContext, controller);
            controller.Url = new UrlHelper(requestContext, RouteTable.Routes);
            return controller;
        }

        public static JObject Json(ActionResult result)
        {
            // Only a JsonResult is accepted; its anonymous Data object becomes a JObject so tests
            // can index its fields by name.
            return JObject.FromObject(((JsonResult)result).Data);
        }

        public GDDbContext Db()
        {
            // A new context on each call, so reads see what earlier calls saved; callers dispose
            // it.
            return new GDDbContext();
        }

        public void Dispose()
        {
            // Ends the last request's scope before the container it came from is disposed.
            AutofacDependencyResolver.EndRequest(Context);
            Container.Dispose();
            HttpContext.Current = null;
            // If the file is still in use, Delete throws IOException, which is ignored and leaves
            // the file in the temp folder.
            try { File.Delete(dbPath); } catch (IOException) { }
        }
    }
}
