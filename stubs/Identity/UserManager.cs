// Stand-in for the NuGet package Microsoft.AspNet.Identity.Core (not served here) for TELRANOR:
// the user manager members the project calls, plus what the sign-in manager needs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    public class UserManager<TUser, TKey> : IDisposable
        where TUser : class, IUser<TKey>
        where TKey : IEquatable<TKey>
    {
        public const string SecurityStampClaimType = "AspNet.Identity.SecurityStamp";
        public const string IdentityProviderClaimType = "http://schemas.microsoft.com/accesscontrolservice/2010/07/claims/identityprovider";
        public const string DefaultIdentityProviderClaimValue = "ASP.NET Identity";

        private bool disposed;

        public UserManager(IUserStore<TUser, TKey> store)
        {
            if (store == null) throw new ArgumentNullException("store");
            Store = store;
            UserValidator = new UserValidator<TUser, TKey>(this);
            PasswordValidator = new PasswordValidator { RequiredLength = 6 };
            PasswordHasher = new PasswordHasher();
            MaxFailedAccessAttemptsBeforeLockout = 5;
            DefaultAccountLockoutTimeSpan = TimeSpan.FromMinutes(5);
        }

        protected internal IUserStore<TUser, TKey> Store { get; set; }
        public IPasswordHasher PasswordHasher { get; set; }
        public IIdentityValidator<TUser> UserValidator { get; set; }
        public IIdentityValidator<string> PasswordValidator { get; set; }
        public bool UserLockoutEnabledByDefault { get; set; }
        public int MaxFailedAccessAttemptsBeforeLockout { get; set; }
        public TimeSpan DefaultAccountLockoutTimeSpan { get; set; }

        public virtual bool SupportsUserSecurityStamp { get { return Store is IUserSecurityStampStore<TUser, TKey>; } }
        public virtual bool SupportsUserLockout { get { return Store is IUserLockoutStore<TUser, TKey>; } }
        public virtual bool SupportsUserRole { get { return Store is IUserRoleStore<TUser, TKey>; } }

        public virtual IQueryable<TUser> Users
        {
            get
            {
                var queryable = Store as IQueryableUserStore<TUser, TKey>;
                if (queryable == null) throw new NotSupportedException("Store does not implement IQueryableUserStore<TUser>.");
                return queryable.Users;
            }
        }

        #region Store access
        private T GetStore<T>(string name) where T : class
        {
            var store = Store as T;
            if (store == null) throw new NotSupportedException("Store does not implement " + name + ".");
            return store;
        }

        internal IUserPasswordStore<TUser, TKey> GetPasswordStore() { return GetStore<IUserPasswordStore<TUser, TKey>>("IUserPasswordStore<TUser>"); }
        internal IUserSecurityStampStore<TUser, TKey> GetSecurityStore() { return GetStore<IUserSecurityStampStore<TUser, TKey>>("IUserSecurityStampStore<TUser>"); }
        internal IUserEmailStore<TUser, TKey> GetEmailStore() { return GetStore<IUserEmailStore<TUser, TKey>>("IUserEmailStore<TUser>"); }
        internal IUserRoleStore<TUser, TKey> GetUserRoleStore() { return GetStore<IUserRoleStore<TUser, TKey>>("IUserRoleStore<TUser>"); }
        internal IUserLockoutStore<TUser, TKey> GetUserLockoutStore() { return GetStore<IUserLockoutStore<TUser, TKey>>("IUserLockoutStore<TUser>"); }

        private async Task<TUser> FindOrThrowAsync(TKey userId)
        {
            var user = await FindByIdAsync(userId);
            if (user == null) throw new InvalidOperationException(string.Format("UserId not found: {0}.", userId));
            return user;
        }

        private static string NewSecurityStamp() { return Guid.NewGuid().ToString(); }

        private async Task UpdateSecurityStampInternal(TUser user)
        {
            if (SupportsUserSecurityStamp) await GetSecurityStore().SetSecurityStampAsync(user, NewSecurityStamp());
        }

        private async Task<IdentityResult> UpdatePasswordInternal(TUser user, string newPassword)
        {
            var result = await PasswordValidator.ValidateAsync(newPassword);
            if (!result.Succeeded) return result;
            await GetPasswordStore().SetPasswordHashAsync(user, PasswordHasher.HashPassword(newPassword));
            await UpdateSecurityStampInternal(user);
            return IdentityResult.Success;
        }
        #endregion

        #region Users
        public virtual Task<TUser> FindByIdAsync(TKey userId) { ThrowIfDisposed(); return Store.FindByIdAsync(userId); }

        public virtual Task<TUser> FindByNameAsync(string userName)
        {
            ThrowIfDisposed();
            if (userName == null) throw new ArgumentNullException("userName");
            return Store.FindByNameAsync(userName);
        }

        public virtual Task<TUser> FindByEmailAsync(string email)
        {
            ThrowIfDisposed();
            if (email == null) throw new ArgumentNullException("email");
            return GetEmailStore().FindByEmailAsync(email);
        }

        public virtual async Task<IdentityResult> CreateAsync(TUser user)
        {
            ThrowIfDisposed();
            if (user == null) throw new ArgumentNullException("user");
            await UpdateSecurityStampInternal(user);
            var result = await UserValidator.ValidateAsync(user);
            if (!result.Succeeded) return result;
            if (UserLockoutEnabledByDefault && SupportsUserLockout) await GetUserLockoutStore().SetLockoutEnabledAsync(user, true);
            await Store.CreateAsync(user);
            return IdentityResult.Success;
        }

        public virtual async Task<IdentityResult> CreateAsync(TUser user, string password)
        {
            ThrowIfDisposed();
            if (user == null) throw new ArgumentNullException("user");
            if (password == null) throw new ArgumentNullException("password");
            var result = await UpdatePasswordInternal(user, password);
            if (!result.Succeeded) return result;
            return await CreateAsync(user);
        }

        public virtual async Task<IdentityResult> UpdateAsync(TUser user)
        {
            ThrowIfDisposed();
            if (user == null) throw new ArgumentNullException("user");
            var result = await UserValidator.ValidateAsync(user);
            if (!result.Succeeded) return result;
            await Store.UpdateAsync(user);
            return IdentityResult.Success;
        }

        public virtual async Task<IdentityResult> DeleteAsync(TUser user)
        {
            ThrowIfDisposed();
            if (user == null) throw new ArgumentNullException("user");
            await Store.DeleteAsync(user);
            return IdentityResult.Success;
        }
        #endregion

        #region Passwords and security stamp
        public virtual async Task<bool> CheckPasswordAsync(TUser user, string password)
        {
            ThrowIfDisposed();
            // A null password returns false here. The package passes it on to the hasher, which
            // throws ArgumentNullException.
            if (user == null || password == null) return false;
            var hash = await GetPasswordStore().GetPasswordHashAsync(user);
            return PasswordHasher.VerifyHashedPassword(hash, password) != PasswordVerificationResult.Failed;
        }

        public virtual async Task<bool> HasPasswordAsync(TKey userId)
        {
            ThrowIfDisposed();
            var user = await FindOrThrowAsync(userId);
            return await GetPasswordStore().HasPasswordAsync(user);
        }

        public virtual async Task<IdentityResult> AddPasswordAsync(TKey userId, string password)
        {
            ThrowIfDisposed();
            var store = GetPasswordStore();
            var user = await FindOrThrowAsync(userId);
            if (await store.GetPasswordHashAsync(user) != null) return IdentityResult.Failed("User already has a password set.");
            var result = await UpdatePasswordInternal(user, password);
            if (!result.Succeeded) return result;
            return await UpdateAsync(user);
        }

        public virtual async Task<IdentityResult> RemovePasswordAsync(TKey userId)
        {
            ThrowIfDisposed();
            var store = GetPasswordStore();
            var user = await FindOrThrowAsync(userId);
            await store.SetPasswordHashAsync(user, null);
            await UpdateSecurityStampInternal(user);
            return await UpdateAsync(user);
        }

        public virtual async Task<string> GetSecurityStampAsync(TKey userId)
        {
            ThrowIfDisposed();
            var user = await FindOrThrowAsync(userId);
            return await GetSecurityStore().GetSecurityStampAsync(user);
        }

        public virtual async Task<IdentityResult> UpdateSecurityStampAsync(TKey userId)
        {
            ThrowIfDisposed();
            var store = GetSecurityStore();
            var user = await FindOrThrowAsync(userId);
            await store.SetSecurityStampAsync(user, NewSecurityStamp());
            return await UpdateAsync(user);
        }
        #endregion

        #region Roles
        public virtual async Task<IList<string>> GetRolesAsync(TKey userId)
        {
            ThrowIfDisposed();
            var user = await FindOrThrowAsync(userId);
            return await GetUserRoleStore().GetRolesAsync(user);
        }

        public virtual async Task<IdentityResult> AddToRoleAsync(TKey userId, string role)
        {
            ThrowIfDisposed();
            var store = GetUserRoleStore();
            var user = await FindOrThrowAsync(userId);
            var roles = await store.GetRolesAsync(user);
            if (roles.Contains(role, StringComparer.OrdinalIgnoreCase)) return IdentityResult.Failed("User already in role.");
            await store.AddToRoleAsync(user, role);
            return await UpdateAsync(user);
        }

        public virtual async Task<IdentityResult> RemoveFromRoleAsync(TKey userId, string role)
        {
            ThrowIfDisposed();
            var store = GetUserRoleStore();
            var user = await FindOrThrowAsync(userId);
            if (!await store.IsInRoleAsync(user, role)) return IdentityResult.Failed("User is not in role.");
            await store.RemoveFromRoleAsync(user, role);
            return await UpdateAsync(user);
        }
        #endregion

        #region Lockout
        public virtual async Task<bool> IsLockedOutAsync(TKey userId)
        {
            ThrowIfDisposed();
            var store = GetUserLockoutStore();
            var user = await FindOrThrowAsync(userId);
            if (!await store.GetLockoutEnabledAsync(user)) return false;
            return await store.GetLockoutEndDateAsync(user) >= DateTimeOffset.UtcNow;
        }

        public virtual async Task<IdentityResult> SetLockoutEnabledAsync(TKey userId, bool enabled)
        {
            ThrowIfDisposed();
            var store = GetUserLockoutStore();
            var user = await FindOrThrowAsync(userId);
            await store.SetLockoutEnabledAsync(user, enabled);
            return await UpdateAsync(user);
        }

        public virtual async Task<IdentityResult> SetLockoutEndDateAsync(TKey userId, DateTimeOffset lockoutEnd)
        {
            ThrowIfDisposed();
            var store = GetUserLockoutStore();
            var user = await FindOrThrowAsync(userId);
            if (!await store.GetLockoutEnabledAsync(user)) return IdentityResult.Failed("Lockout is not enabled for this user.");
            await store.SetLockoutEndDateAsync(user, lockoutEnd);
            return await UpdateAsync(user);
        }

        public virtual async Task<IdentityResult> AccessFailedAsync(TKey userId)
        {
            ThrowIfDisposed();
            var store = GetUserLockoutStore();
            var user = await FindOrThrowAsync(userId);
            var count = await store.IncrementAccessFailedCountAsync(user);
            if (count >= MaxFailedAccessAttemptsBeforeLockout && await store.GetLockoutEnabledAsync(user))
            {
                await store.SetLockoutEndDateAsync(user, DateTimeOffset.UtcNow.Add(DefaultAccountLockoutTimeSpan));
                await store.ResetAccessFailedCountAsync(user);
            }
            return await UpdateAsync(user);
        }

        public virtual async Task<IdentityResult> ResetAccessFailedCountAsync(TKey userId)
        {
            ThrowIfDisposed();
            var store = GetUserLockoutStore();
            var user = await FindOrThrowAsync(userId);
            if (await store.GetAccessFailedCountAsync(user) == 0) return IdentityResult.Success;
            await store.ResetAccessFailedCountAsync(user);
            return await UpdateAsync(user);
        }
        #endregion

        #region Claims identity
        public virtual async Task<ClaimsIdentity> CreateIdentityAsync(TUser user, string authenticationType)
        {
            ThrowIfDisposed();
            if (user == null) throw new ArgumentNullException("user");
            // The claims are built inline rather than through a ClaimsIdentityFactory. Besides the
            // id, name, provider, stamp and role claims that the package's factory also adds, no
            // stored user claims are added, since there is no claim store.
            var id = new ClaimsIdentity(authenticationType, ClaimTypes.Name, ClaimTypes.Role);
            id.AddClaim(new Claim(ClaimTypes.NameIdentifier, Convert.ToString(user.Id), ClaimValueTypes.String));
            id.AddClaim(new Claim(ClaimTypes.Name, user.UserName ?? "", ClaimValueTypes.String));
            id.AddClaim(new Claim(IdentityProviderClaimType, DefaultIdentityProviderClaimValue, ClaimValueTypes.String));
            if (SupportsUserSecurityStamp)
                id.AddClaim(new Claim(SecurityStampClaimType, await GetSecurityStore().GetSecurityStampAsync(user) ?? ""));
            if (SupportsUserRole)
            {
                foreach (var role in await GetUserRoleStore().GetRolesAsync(user))
                    id.AddClaim(new Claim(ClaimTypes.Role, role, ClaimValueTypes.String));
            }
            return id;
        }
        #endregion

        private void ThrowIfDisposed()
        {
            if (disposed) throw new ObjectDisposedException(GetType().Name);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !disposed)
            {
                Store.Dispose();
                disposed = true;
            }
        }
    }

    public class UserManager<TUser> : UserManager<TUser, string> where TUser : class, IUser<string>
    {
        public UserManager(IUserStore<TUser> store) : base(store) { }
    }

    /// <summary>Synchronous forms of the UserManager calls the project makes.</summary>
    public static class UserManagerExtensions
    {
        public static TUser FindByName<TUser, TKey>(this UserManager<TUser, TKey> manager, string userName)
            where TUser : class, IUser<TKey> where TKey : IEquatable<TKey>
        {
            if (manager == null) throw new ArgumentNullException("manager");
            // Blocks on the task on the calling thread. The package's synchronous forms run the
            // call through a helper on the thread pool instead.
            return manager.FindByNameAsync(userName).GetAwaiter().GetResult();
        }

        public static ClaimsIdentity CreateIdentity<TUser, TKey>(this UserManager<TUser, TKey> manager, TUser user, string authenticationType)
            where TUser : class, IUser<TKey> where TKey : IEquatable<TKey>
        {
            if (manager == null) throw new ArgumentNullException("manager");
            return manager.CreateIdentityAsync(user, authenticationType).GetAwaiter().GetResult();
        }

        public static IList<string> GetRoles<TUser, TKey>(this UserManager<TUser, TKey> manager, TKey userId)
            where TUser : class, IUser<TKey> where TKey : IEquatable<TKey>
        {
            if (manager == null) throw new ArgumentNullException("manager");
            return manager.GetRolesAsync(userId).GetAwaiter().GetResult();
        }
    }
}
