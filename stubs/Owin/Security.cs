// Stand-in for the NuGet package Microsoft.Owin.Security (not served here) for TELRANOR:
// sign-in and sign-out through the authentication cookies registered at start-up.
using System;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using Microsoft.Owin.Host.SystemWeb;
using Microsoft.Owin.Security.Cookies;

namespace Microsoft.Owin.Security
{
    public enum AuthenticationMode
    {
        Active = 0,
        Passive = 1
    }

    /// <summary>
    /// Unlike the library's class, which also carries RedirectUri, AllowRefresh and a Dictionary of
    /// extra values, this stub keeps only persistence and the issue and expiry times.
    /// </summary>
    public class AuthenticationProperties
    {
        public bool IsPersistent { get; set; }
        public DateTimeOffset? IssuedUtc { get; set; }
        public DateTimeOffset? ExpiresUtc { get; set; }

        internal AuthenticationProperties Copy()
        {
            return new AuthenticationProperties { IsPersistent = IsPersistent, IssuedUtc = IssuedUtc, ExpiresUtc = ExpiresUtc };
        }
    }

    public class AuthenticationTicket
    {
        public AuthenticationTicket(ClaimsIdentity identity, AuthenticationProperties properties)
        {
            Identity = identity;
            Properties = properties ?? new AuthenticationProperties();
        }

        public ClaimsIdentity Identity { get; private set; }
        public AuthenticationProperties Properties { get; private set; }
    }

    public interface IAuthenticationManager
    {
        void SignIn(AuthenticationProperties properties, params ClaimsIdentity[] identities);
        void SignOut(params string[] authenticationTypes);
    }

    /// <summary>Writes one protected cookie per signed-in identity (see CookieAuthenticationHandler) and sets
    /// HttpContext.User; SignOut expires the cookies (all of them when no type is given) and sets an anonymous user.</summary>
    internal sealed class AuthenticationManager : IAuthenticationManager
    {
        private readonly OwinContext owin;

        internal AuthenticationManager(OwinContext owin)
        {
            this.owin = owin;
        }

        /// <summary>
        /// The library only records a grant that its cookie middleware applies as the response
        /// starts, leaving the current request's user unchanged; this stub writes each cookie at
        /// once and replaces HttpContext.User when the options are in active mode.
        /// </summary>
        public void SignIn(AuthenticationProperties properties, params ClaimsIdentity[] identities)
        {
            if (identities == null) return;
            foreach (var identity in identities.Where(i => i != null))
            {
                var options = OwinAppState.FindCookieOptions(identity.AuthenticationType)
                    ?? new CookieAuthenticationOptions { AuthenticationType = identity.AuthenticationType };
                var props = properties == null ? new AuthenticationProperties() : properties.Copy();
                CookieAuthenticationHandler.Write(owin, options, new AuthenticationTicket(identity, props));
                if (options.AuthenticationMode == AuthenticationMode.Active)
                    owin.HttpContext.User = new ClaimsPrincipal(identity);
            }
        }

        public void SignOut(params string[] authenticationTypes)
        {
            var all = authenticationTypes == null || authenticationTypes.Length == 0;
            var targets = all
                ? OwinAppState.CookieOptions.ToList()
                : authenticationTypes.Select(t => OwinAppState.FindCookieOptions(t) ?? new CookieAuthenticationOptions { AuthenticationType = t }).ToList();
            foreach (var options in targets) CookieAuthenticationHandler.Delete(owin, options);

            var current = owin.HttpContext.User;
            var currentType = current == null || current.Identity == null ? null : current.Identity.AuthenticationType;
            if (all || (currentType != null && targets.Any(o => string.Equals(o.AuthenticationType, currentType, StringComparison.Ordinal))))
                owin.HttpContext.User = new GenericPrincipal(new GenericIdentity(string.Empty), new string[0]);
        }
    }
}
