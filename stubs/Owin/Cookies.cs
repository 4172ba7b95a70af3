// Stand-in for the NuGet package Microsoft.Owin.Security.Cookies (not served here) for TELRANOR:
// the sign-in cookie. The ticket (claims + issue/expiry times) is serialized, deflated and protected with
// System.Web.Security.MachineKey.Encode(..., MachineKeyProtection.All) (encrypted and signed with the
// application's machine key); a changed cookie fails Decode and is ignored.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web;
using System.Web.Security;
using Microsoft.Owin.Host.SystemWeb;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;

namespace Microsoft.Owin.Security.Cookies
{
    /// <summary>
    /// Only a few options exist in this stub; the package also has CookieDomain, CookiePath,
    /// CookieSecure, LogoutPath, ReturnUrlParameter and TicketDataFormat, and here path, HttpOnly
    /// and Secure are fixed in NewCookie.
    /// </summary>
    public class CookieAuthenticationOptions
    {
        private string cookieName;

        public CookieAuthenticationOptions()
        {
            AuthenticationType = "Cookies";
            AuthenticationMode = AuthenticationMode.Active;
            ExpireTimeSpan = TimeSpan.FromDays(14);
            SlidingExpiration = true;
            Provider = new CookieAuthenticationProvider();
        }

        public string AuthenticationType { get; set; }
        public AuthenticationMode AuthenticationMode { get; set; }
        public PathString LoginPath { get; set; }
        public string CookieName
        {
            get { return cookieName ?? ".AspNet." + AuthenticationType; }
            set { cookieName = value; }
        }
        public TimeSpan ExpireTimeSpan { get; set; }
        public bool SlidingExpiration { get; set; }
        public CookieAuthenticationProvider Provider { get; set; }
    }

    /// <summary>
    /// The provider has only OnValidateIdentity here; the package's provider also has hooks such as
    /// OnResponseSignIn, OnResponseSignOut, OnApplyRedirect and OnException.
    /// </summary>
    public class CookieAuthenticationProvider
    {
        public CookieAuthenticationProvider()
        {
            OnValidateIdentity = context => Task.FromResult(0);
        }

        public Func<CookieValidateIdentityContext, Task> OnValidateIdentity { get; set; }

        public virtual Task ValidateIdentity(CookieValidateIdentityContext context)
        {
            return OnValidateIdentity(context);
        }
    }

    public class CookieValidateIdentityContext
    {
        public CookieValidateIdentityContext(IOwinContext context, AuthenticationTicket ticket, CookieAuthenticationOptions options)
        {
            if (ticket == null) throw new ArgumentNullException("ticket");
            OwinContext = context;
            Options = options;
            Identity = ticket.Identity;
            Properties = ticket.Properties;
        }

        public IOwinContext OwinContext { get; private set; }
        public CookieAuthenticationOptions Options { get; private set; }
        public ClaimsIdentity Identity { get; private set; }
        public AuthenticationProperties Properties { get; private set; }

        public void ReplaceIdentity(System.Security.Principal.IIdentity identity)
        {
            if (identity == null) throw new ArgumentNullException("identity");
            Identity = identity as ClaimsIdentity ?? new ClaimsIdentity(identity);
        }

        public void RejectIdentity()
        {
            Identity = null;
        }
    }

    /// <summary>Reads, writes and deletes the authentication cookie of one CookieAuthenticationOptions.</summary>
    internal static class CookieAuthenticationHandler
    {
        internal const string WrittenKeyPrefix = "telranor.cookieWritten:";

        internal static AuthenticationTicket Read(OwinContext owin, CookieAuthenticationOptions options)
        {
            var cookie = owin.HttpContext.Request.Cookies[options.CookieName];
            return cookie == null || string.IsNullOrEmpty(cookie.Value) ? null : TicketDataFormat.Unprotect(cookie.Value, options.AuthenticationType);
        }

        internal static bool HasCookie(OwinContext owin, CookieAuthenticationOptions options)
        {
            return owin.HttpContext.Request.Cookies[options.CookieName] != null;
        }

        internal static void Write(OwinContext owin, CookieAuthenticationOptions options, AuthenticationTicket ticket)
        {
            var now = DateTimeOffset.UtcNow;
            ticket.Properties.IssuedUtc = now;
            if (ticket.Properties.ExpiresUtc == null) ticket.Properties.ExpiresUtc = now.Add(options.ExpireTimeSpan);
            var value = TicketDataFormat.Protect(ticket, options.AuthenticationType);
            DateTime? expires = ticket.Properties.IsPersistent ? ticket.Properties.ExpiresUtc.Value.UtcDateTime : (DateTime?)null;
            owin.HttpContext.Response.Cookies.Set(NewCookie(owin, options.CookieName, value, expires));
            owin.Environment[WrittenKeyPrefix + options.AuthenticationType] = true;
        }

        internal static void Delete(OwinContext owin, CookieAuthenticationOptions options)
        {
            var name = options.CookieName;
            var request = owin.HttpContext.Request;
            var response = owin.HttpContext.Response;
            if (request.Cookies[name] != null || response.Cookies.AllKeys.Contains(name))
                response.Cookies.Set(NewCookie(owin, name, string.Empty, DateTime.UtcNow.AddYears(-1)));
            owin.Environment[WrittenKeyPrefix + options.AuthenticationType] = true;
        }

        private static HttpCookie NewCookie(OwinContext owin, string name, string value, DateTime? expires)
        {
            var cookie = new HttpCookie(name, value) { HttpOnly = true, Path = "/" };
            try { cookie.Secure = owin.HttpContext.Request.IsSecureConnection; } catch (Exception) { }
            if (expires.HasValue) cookie.Expires = expires.Value;
            return cookie;
        }
    }

    /// <summary>Ticket &lt;-&gt; protected string (deflate, then MachineKey encrypt + sign, hex).</summary>
    internal static class TicketDataFormat
    {
        private const int FormatVersion = 1;
        private const string Purpose = "Microsoft.Owin.Security.Cookies:";

        /// <summary>
        /// The byte layout is this stub's own (version 1, then a purpose string, the identity, its
        /// claims and the times), so its cookies are not interchangeable with those of the
        /// package's ticket format.
        /// </summary>
        internal static string Protect(AuthenticationTicket ticket, string authenticationType)
        {
            byte[] data;
            using (var buffer = new MemoryStream())
            {
                using (var deflate = new DeflateStream(buffer, CompressionLevel.Optimal, true))
                using (var writer = new BinaryWriter(deflate))
                {
                    writer.Write(FormatVersion);
                    writer.Write(Purpose + authenticationType);
                    var identity = ticket.Identity;
                    writer.Write(identity.AuthenticationType ?? string.Empty);
                    writer.Write(identity.NameClaimType ?? string.Empty);
                    writer.Write(identity.RoleClaimType ?? string.Empty);
                    var claims = identity.Claims.ToList();
                    writer.Write(claims.Count);
                    foreach (var claim in claims)
                    {
                        writer.Write(claim.Type);
                        writer.Write(claim.Value ?? string.Empty);
                        writer.Write(claim.ValueType ?? ClaimValueTypes.String);
                        writer.Write(claim.Issuer ?? ClaimsIdentity.DefaultIssuer);
                    }
                    var props = ticket.Properties;
                    writer.Write(props.IsPersistent);
                    writer.Write(props.IssuedUtc.HasValue ? props.IssuedUtc.Value.UtcTicks : 0L);
                    writer.Write(props.ExpiresUtc.HasValue ? props.ExpiresUtc.Value.UtcTicks : 0L);
                }
                data = buffer.ToArray();
            }
#pragma warning disable 618 // MachineKey.Protect is missing from Mono's System.Web; Encode/Decode exist on both.
            return MachineKey.Encode(data, MachineKeyProtection.All);
#pragma warning restore 618
        }

        internal static AuthenticationTicket Unprotect(string protectedText, string authenticationType)
        {
            try
            {
#pragma warning disable 618
                var data = MachineKey.Decode(protectedText, MachineKeyProtection.All);
#pragma warning restore 618
                if (data == null) return null;
                using (var buffer = new MemoryStream(data))
                using (var deflate = new DeflateStream(buffer, CompressionMode.Decompress))
                using (var reader = new BinaryReader(deflate))
                {
                    if (reader.ReadInt32() != FormatVersion) return null;
                    if (reader.ReadString() != Purpose + authenticationType) return null;
                    var authType = reader.ReadString();
                    var nameType = reader.ReadString();
                    var roleType = reader.ReadString();
                    var count = reader.ReadInt32();
                    var claims = new List<Claim>(count);
                    for (var i = 0; i < count; i++)
                    {
                        var type = reader.ReadString();
                        var value = reader.ReadString();
                        var valueType = reader.ReadString();
                        var issuer = reader.ReadString();
                        claims.Add(new Claim(type, value, valueType, issuer));
                    }
                    var identity = new ClaimsIdentity(claims, authType, nameType, roleType);
                    var props = new AuthenticationProperties { IsPersistent = reader.ReadBoolean() };
                    var issued = reader.ReadInt64();
                    var expires = reader.ReadInt64();
                    if (issued != 0) props.IssuedUtc = new DateTimeOffset(issued, TimeSpan.Zero);
                    if (expires != 0) props.ExpiresUtc = new DateTimeOffset(expires, TimeSpan.Zero);
                    return new AuthenticationTicket(identity, props);
                }
            }
            catch (Exception)
            {
                return null; // changed, truncated or made with another key
            }
        }
    }
}

namespace Owin
{
    public static class CookieAuthenticationExtensions
    {
        /// <summary>
        /// Nothing joins a pipeline in this stub: the options are only appended to a list in
        /// app.Properties, which OwinHttpModule reads on each request, whereas the package adds
        /// cookie middleware to the OWIN pipeline.
        /// </summary>
        public static IAppBuilder UseCookieAuthentication(this IAppBuilder app, CookieAuthenticationOptions options)
        {
            if (app == null) throw new ArgumentNullException("app");
            if (options == null) throw new ArgumentNullException("options");
            OwinAppState.CookieOptionsOf(app).Add(options);
            return app;
        }
    }
}
