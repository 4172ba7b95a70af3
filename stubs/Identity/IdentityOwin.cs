// Stand-in for the NuGet package Microsoft.AspNet.Identity.Owin (not served here) for TELRANOR:
// the sign-in manager, the per-request managers (CreatePerOwinContext / GetUserManager) and the security stamp check
// run on every authenticated request by the cookie.
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Host.SystemWeb;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;

namespace Microsoft.AspNet.Identity.Owin
{
    /// <summary>
    /// The package's enum also has RequiresVerification before Failure, so Failure is 2 here rather
    /// than 3. No sign-in in this stub ever asks for a second factor.
    /// </summary>
    public enum SignInStatus
    {
        Success,
        LockedOut,
        Failure
    }

    /// <summary>
    /// Empty in this stub. The package's options also carry a Provider and the app's
    /// DataProtectionProvider, which factories use to build token providers.
    /// </summary>
    public class IdentityFactoryOptions<T> where T : IDisposable { }

    public static class OwinContextExtensions
    {
        private const string IdentityKeyPrefix = "AspNet.Identity.Owin:";

        internal static string KeyFor(Type type) { return IdentityKeyPrefix + type.AssemblyQualifiedName; }

        public static T Get<T>(this IOwinContext context)
        {
            if (context == null) throw new ArgumentNullException("context");
            return context.Get<T>(KeyFor(typeof(T)));
        }

        public static TManager GetUserManager<TManager>(this IOwinContext context)
        {
            if (context == null) throw new ArgumentNullException("context");
            return context.Get<TManager>(KeyFor(typeof(TManager)));
        }
    }

    public class SignInManager<TUser, TKey> : IDisposable
        where TUser : class, IUser<TKey>
        where TKey : IEquatable<TKey>
    {
        public SignInManager(UserManager<TUser, TKey> userManager, IAuthenticationManager authenticationManager)
        {
            if (userManager == null) throw new ArgumentNullException("userManager");
            if (authenticationManager == null) throw new ArgumentNullException("authenticationManager");
            UserManager = userManager;
            AuthenticationManager = authenticationManager;
            AuthenticationType = DefaultAuthenticationTypes.ApplicationCookie;
        }

        public string AuthenticationType { get; set; }
        public UserManager<TUser, TKey> UserManager { get; set; }
        public IAuthenticationManager AuthenticationManager { get; set; }

        public virtual Task<ClaimsIdentity> CreateUserIdentityAsync(TUser user)
        {
            return UserManager.CreateIdentityAsync(user, AuthenticationType);
        }

        public virtual async Task SignInAsync(TUser user, bool isPersistent, bool rememberBrowser)
        {
            var identity = await CreateUserIdentityAsync(user);
            // rememberBrowser is ignored and only the external cookie is signed out. The package
            // also clears the two-factor cookie and, when rememberBrowser is true, adds a
            // remember-browser identity to the sign-in.
            AuthenticationManager.SignOut(DefaultAuthenticationTypes.ExternalCookie);
            AuthenticationManager.SignIn(new AuthenticationProperties { IsPersistent = isPersistent }, identity);
        }

        public virtual async Task<SignInStatus> PasswordSignInAsync(string userName, string password, bool isPersistent, bool shouldLockout)
        {
            if (UserManager == null) return SignInStatus.Failure;
            var user = await UserManager.FindByNameAsync(userName);
            if (user == null) return SignInStatus.Failure;
            if (await UserManager.IsLockedOutAsync(user.Id)) return SignInStatus.LockedOut;
            if (await UserManager.CheckPasswordAsync(user, password))
            {
                await UserManager.ResetAccessFailedCountAsync(user.Id);
                await SignInAsync(user, isPersistent, false);
                return SignInStatus.Success;
            }
            if (shouldLockout)
            {
                await UserManager.AccessFailedAsync(user.Id);
                if (await UserManager.IsLockedOutAsync(user.Id)) return SignInStatus.LockedOut;
            }
            return SignInStatus.Failure;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>OnValidateIdentity for the application cookie: the cookie's security stamp must still be the user's
    /// stamp (it changes at sign-in, sign-out and password changes), else the cookie is rejected and removed.</summary>
    public static class SecurityStampValidator
    {
        public static Func<CookieValidateIdentityContext, Task> OnValidateIdentity<TManager, TUser>(
            TimeSpan validateInterval, Func<TManager, TUser, Task<ClaimsIdentity>> regenerateIdentity)
            where TManager : UserManager<TUser, string>
            where TUser : class, IUser<string>
        {
            return async context =>
            {
                var issued = context.Properties.IssuedUtc;
                // Elapsed time is measured with the wall clock, not the cookie options'
                // SystemClock that the package consults.
                if (issued.HasValue && DateTimeOffset.UtcNow - issued.Value <= validateInterval && validateInterval > TimeSpan.Zero) return;
                var manager = context.OwinContext.GetUserManager<TManager>();
                var userId = context.Identity.GetUserId();
                if (manager == null || userId == null) return;
                var reject = true;
                var user = await manager.FindByIdAsync(userId);
                if (user != null && manager.SupportsUserSecurityStamp)
                {
                    var claim = context.Identity.FindFirst(UserManager<TUser, string>.SecurityStampClaimType);
                    // A null stored stamp becomes "" and a missing claim always rejects. So a user
                    // with no stamp is signed out here, while the package, which compares the raw
                    // claim value with the raw stamp, lets a cookie without the claim through.
                    var stamp = await manager.GetSecurityStampAsync(userId) ?? string.Empty;
                    if (claim != null && claim.Value == stamp)
                    {
                        reject = false;
                        if (regenerateIdentity != null)
                        {
                            var identity = await regenerateIdentity(manager, user);
                            if (identity != null)
                            {
                                context.Properties.IssuedUtc = null;
                                context.Properties.ExpiresUtc = null;
                                context.OwinContext.Authentication.SignIn(context.Properties, identity);
                                context.ReplaceIdentity(identity);
                            }
                        }
                    }
                }
                if (reject)
                {
                    context.RejectIdentity();
                    context.OwinContext.Authentication.SignOut(context.Options.AuthenticationType);
                }
            };
        }
    }
}

namespace Owin
{
    public static class AppBuilderExtensions
    {
        public static IAppBuilder CreatePerOwinContext<T>(this IAppBuilder app, Func<T> createCallback)
            where T : class, IDisposable
        {
            if (createCallback == null) throw new ArgumentNullException("createCallback");
            return app.CreatePerOwinContext<T>((options, context) => createCallback());
        }

        public static IAppBuilder CreatePerOwinContext<T>(this IAppBuilder app, Func<IdentityFactoryOptions<T>, IOwinContext, T> createCallback)
            where T : class, IDisposable
        {
            if (app == null) throw new ArgumentNullException("app");
            if (createCallback == null) throw new ArgumentNullException("createCallback");
            OwinAppState.FactoriesOf(app)[OwinContextExtensions.KeyFor(typeof(T))] =
                context => createCallback(new IdentityFactoryOptions<T>(), context);
            return app;
        }
    }
}
