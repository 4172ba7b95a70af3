/*
 * Configures ASP.NET Identity. The user manager sets username, email, password and lockout rules,
 * and the sign-in manager issues application-cookie identities. Each class has a constructor used
 * by Autofac and a static Create factory that builds the same object from the OWIN context
 * instead.
 */
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using TELRANOR.Data;
using TELRANOR.Model.Models;

namespace TELRANOR.Web.App_Start
{
    public class ApplicationUserManager : UserManager<ApplicationUser>
    {
        public ApplicationUserManager(IUserStore<ApplicationUser> store)
            : base(store)
        {
            // Usernames may contain any characters, and each email must be unique among users.
            UserValidator = new UserValidator<ApplicationUser>(this)
            {
                AllowOnlyAlphanumericUserNames = false,
                RequireUniqueEmail = true
            };
            // Only length is checked, so any password of six or more characters passes.
            PasswordValidator = new PasswordValidator
            {
                RequiredLength = 6
            };
            // New users can be locked out: after 5 failed sign-ins the account is locked for 5
            // minutes.
            UserLockoutEnabledByDefault = true;
            DefaultAccountLockoutTimeSpan = TimeSpan.FromMinutes(5);
            MaxFailedAccessAttemptsBeforeLockout = 5;
        }

        public static ApplicationUserManager Create(IdentityFactoryOptions<ApplicationUserManager> options, IOwinContext context)
        {
            // Reads GDDbContext from the OWIN context rather than from Autofac, so that context
            // must have been registered there before this runs.
            return new ApplicationUserManager(new UserStore<ApplicationUser>(context.Get<GDDbContext>()));
        }
    }

    public class ApplicationSignInManager : SignInManager<ApplicationUser, string>
    {
        public ApplicationSignInManager(ApplicationUserManager userManager, IAuthenticationManager authenticationManager)
            : base(userManager, authenticationManager)
        {
        }

        public override Task<ClaimsIdentity> CreateUserIdentityAsync(ApplicationUser user)
        {
            return UserManager.CreateIdentityAsync(user, DefaultAuthenticationTypes.ApplicationCookie);
        }

        public static ApplicationSignInManager Create(IdentityFactoryOptions<ApplicationSignInManager> options, IOwinContext context)
        {
            // Takes the user manager and authentication manager from the same OWIN context, so
            // ApplicationUserManager must already be registered there.
            return new ApplicationSignInManager(context.GetUserManager<ApplicationUserManager>(), context.Authentication);
        }
    }
}
