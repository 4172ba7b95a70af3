// Stand-in for the NuGet package Microsoft.Owin.Host.SystemWeb (not served here) for TELRANOR:
// an IHttpModule (classic pipeline, <system.web><httpModules>) that runs the [assembly: OwinStartup] class once,
// reads the authentication cookie on AuthenticateRequest (running the provider's OnValidateIdentity) to set
// HttpContext.User, turns a 401 answer into a redirect to LoginPath, and disposes the per-request OWIN objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Security.Principal;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using Microsoft.Owin.Builder;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;
using Owin;

namespace Microsoft.Owin.Host.SystemWeb
{
    /// <summary>What the start-up class registered. Without a start-up (e.g. in a unit test) one active
    /// "ApplicationCookie" cookie with default options is used.</summary>
    internal static class OwinAppState
    {
        private const string CookieOptionsKey = "telranor.CookieAuthenticationOptions";
        private const string FactoriesKey = "telranor.PerOwinContextFactories";
        private static readonly IAppBuilder defaults = CreateDefaults();

        internal static IAppBuilder Current { get; set; }

        private static IAppBuilder CreateDefaults()
        {
            var app = new AppBuilder();
            CookieOptionsOf(app).Add(new CookieAuthenticationOptions { AuthenticationType = "ApplicationCookie" });
            return app;
        }

        internal static List<CookieAuthenticationOptions> CookieOptionsOf(IAppBuilder app)
        {
            object list;
            if (!app.Properties.TryGetValue(CookieOptionsKey, out list))
                app.Properties[CookieOptionsKey] = list = new List<CookieAuthenticationOptions>();
            return (List<CookieAuthenticationOptions>)list;
        }

        internal static Dictionary<string, Func<IOwinContext, object>> FactoriesOf(IAppBuilder app)
        {
            object dict;
            if (!app.Properties.TryGetValue(FactoriesKey, out dict))
                app.Properties[FactoriesKey] = dict = new Dictionary<string, Func<IOwinContext, object>>(StringComparer.Ordinal);
            return (Dictionary<string, Func<IOwinContext, object>>)dict;
        }

        internal static IList<CookieAuthenticationOptions> CookieOptions
        {
            get
            {
                var current = Current;
                var list = current == null ? null : CookieOptionsOf(current);
                // When the start-up registered no cookie options, a default ApplicationCookie is
                // still read here, whereas the package authenticates no cookie without
                // UseCookieAuthentication.
                return list != null && list.Count > 0 ? list : CookieOptionsOf(defaults);
            }
        }

        internal static CookieAuthenticationOptions FindCookieOptions(string authenticationType)
        {
            return CookieOptions.FirstOrDefault(o => string.Equals(o.AuthenticationType, authenticationType, StringComparison.Ordinal));
        }

        internal static Func<IOwinContext, object> FindFactory(string key)
        {
            var current = Current;
            Func<IOwinContext, object> factory;
            return current != null && FactoriesOf(current).TryGetValue(key, out factory) ? factory : null;
        }
    }

    public sealed class OwinHttpModule : IHttpModule
    {
        private static readonly object startupLock = new object();
        private static volatile bool started;

        public void Init(HttpApplication context)
        {
            context.BeginRequest += (sender, e) => EnsureStartup();
            context.AuthenticateRequest += (sender, e) => Authenticate(((HttpApplication)sender).Context);
            context.EndRequest += (sender, e) => EndRequest(((HttpApplication)sender).Context);
        }

        public void Dispose() { }

        #region Start-up
        private static void EnsureStartup()
        {
            if (started) return;
            lock (startupLock)
            {
                if (started) return;
                var app = new AppBuilder();
                var startupType = FindStartupType();
                if (startupType != null)
                {
                    var configuration = startupType.GetMethod("Configuration", BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static,
                        null, new[] { typeof(IAppBuilder) }, null);
                    if (configuration == null)
                        throw new MissingMethodException(startupType.FullName, "Configuration(IAppBuilder)");
                    var instance = configuration.IsStatic ? null : Activator.CreateInstance(startupType);
                    try { configuration.Invoke(instance, new object[] { app }); }
                    catch (TargetInvocationException ex) when (ex.InnerException != null)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    }
                }
                OwinAppState.Current = app;
                started = true;
            }
        }

        /// <summary>
        /// Only [assembly: OwinStartup] is searched, taking the first found; the package also
        /// honours the owin:AppStartup app setting and a class named Startup, and fails start-up
        /// when none is found.
        /// </summary>
        private static Type FindStartupType()
        {
            var assemblies = new List<Assembly>();
            if (HostingEnvironment.IsHosted)
            {
                try { assemblies.AddRange(BuildManager.GetReferencedAssemblies().Cast<Assembly>()); }
                catch (Exception) { }
            }
            assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
            foreach (var assembly in assemblies.Distinct())
            {
                if (assembly.IsDynamic) continue;
                object[] attributes;
                try { attributes = assembly.GetCustomAttributes(typeof(OwinStartupAttribute), false); }
                catch (Exception) { continue; }
                var startup = attributes.OfType<OwinStartupAttribute>().FirstOrDefault();
                if (startup != null) return startup.StartupType;
            }
            return null;
        }
        #endregion

        #region Requests
        private static void Authenticate(HttpContext httpContext)
        {
            var owin = (OwinContext)new HttpContextWrapper(httpContext).GetOwinContext();
            ClaimsPrincipal principal = null;
            foreach (var options in OwinAppState.CookieOptions.Where(o => o.AuthenticationMode == AuthenticationMode.Active).ToList())
            {
                if (!CookieAuthenticationHandler.HasCookie(owin, options)) continue;
                var ticket = CookieAuthenticationHandler.Read(owin, options);
                var now = DateTimeOffset.UtcNow;
                // Expired or unreadable cookies, and those rejected by OnValidateIdentity below,
                // are deleted in this stub, while the package's handler only ignores them and
                // leaves the cookie in place.
                if (ticket == null || (ticket.Properties.ExpiresUtc.HasValue && ticket.Properties.ExpiresUtc.Value < now))
                {
                    CookieAuthenticationHandler.Delete(owin, options);
                    continue;
                }
                if (options.Provider != null)
                {
                    var context = new CookieValidateIdentityContext(owin, ticket, options);
                    // The validator task is waited on synchronously here, blocking the request
                    // thread, where the package awaits it.
                    options.Provider.ValidateIdentity(context).GetAwaiter().GetResult();
                    if (context.Identity == null)
                    {
                        CookieAuthenticationHandler.Delete(owin, options);
                        continue;
                    }
                    ticket = new AuthenticationTicket(context.Identity, context.Properties);
                }
                if (options.SlidingExpiration && !owin.Environment.ContainsKey(CookieAuthenticationHandler.WrittenKeyPrefix + options.AuthenticationType)
                    && ticket.Properties.IssuedUtc.HasValue && ticket.Properties.ExpiresUtc.HasValue)
                {
                    var issued = ticket.Properties.IssuedUtc.Value;
                    var expires = ticket.Properties.ExpiresUtc.Value;
                    if (now - issued > new TimeSpan((expires - issued).Ticks / 2))
                    {
                        ticket.Properties.ExpiresUtc = null;
                        CookieAuthenticationHandler.Write(owin, options, ticket);
                    }
                }
                if (principal == null) principal = new ClaimsPrincipal(ticket.Identity);
                else principal.AddIdentity(ticket.Identity);
            }
            if (principal != null) httpContext.User = principal;
            else if (httpContext.User == null)
                httpContext.User = new GenericPrincipal(new GenericIdentity(string.Empty), new string[0]);
        }

        private static void EndRequest(HttpContext httpContext)
        {
            try
            {
                var response = httpContext.Response;
                if (response.StatusCode == 401
                    && !string.Equals(httpContext.Request.Headers["X-Requested-With"], "XMLHttpRequest", StringComparison.OrdinalIgnoreCase))
                {
                    var options = OwinAppState.CookieOptions.FirstOrDefault(o => o.AuthenticationMode == AuthenticationMode.Active && o.LoginPath.HasValue);
                    if (options != null)
                    {
                        var basePath = (httpContext.Request.ApplicationPath ?? "/").TrimEnd('/');
                        // The location here is a path on the current host, while the package
                        // builds an absolute URL from scheme, host, base path and login path.
                        var location = basePath + options.LoginPath.Value + "?ReturnUrl=" + HttpUtility.UrlEncode(httpContext.Request.RawUrl);
                        response.ClearContent();
                        response.StatusCode = 302;
                        response.RedirectLocation = location;
                    }
                }
            }
            finally
            {
                var owin = httpContext.Items[HttpContextBaseExtensions.ItemKey] as OwinContext;
                if (owin != null) owin.Dispose();
            }
        }
        #endregion
    }
}
