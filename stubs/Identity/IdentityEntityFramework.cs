// Stand-in for the NuGet package Microsoft.AspNet.Identity.EntityFramework (not served here) for TELRANOR:
// the Identity entities, their EF6 mapping to the AspNet* tables (see Schema.sql) and the user store.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity.EntityFramework
{
    /// <summary>
    /// Unlike the package's IdentityUser, this one carries only a Roles collection and no Claims or
    /// Logins collections.
    /// </summary>
    public class IdentityUser : IUser<string>
    {
        public IdentityUser()
        {
            Id = Guid.NewGuid().ToString();
            Roles = new List<IdentityUserRole>();
        }

        public virtual string Id { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Email { get; set; }
        public virtual bool EmailConfirmed { get; set; }
        public virtual string PasswordHash { get; set; }
        public virtual string SecurityStamp { get; set; }
        public virtual string PhoneNumber { get; set; }
        public virtual bool PhoneNumberConfirmed { get; set; }
        public virtual bool TwoFactorEnabled { get; set; }
        public virtual DateTime? LockoutEndDateUtc { get; set; }
        public virtual bool LockoutEnabled { get; set; }
        public virtual int AccessFailedCount { get; set; }
        public virtual ICollection<IdentityUserRole> Roles { get; private set; }
    }

    public class IdentityRole
    {
        public IdentityRole()
        {
            Id = Guid.NewGuid().ToString();
            Users = new List<IdentityUserRole>();
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public virtual ICollection<IdentityUserRole> Users { get; private set; }
    }

    public class IdentityUserRole
    {
        public virtual string UserId { get; set; }
        public virtual string RoleId { get; set; }
    }

    /// <summary>Maps the users (AspNetUsers), roles (AspNetRoles; a TPH table when a role subclass has a set),
    /// and user-roles.</summary>
    public class IdentityDbContext<TUser> : DbContext where TUser : IdentityUser
    {
        public IdentityDbContext() : this("DefaultConnection") { }
        public IdentityDbContext(string nameOrConnectionString) : base(nameOrConnectionString) { }
        public IdentityDbContext(DbConnection existingConnection, bool contextOwnsConnection) : base(existingConnection, contextOwnsConnection) { }

        public virtual IDbSet<TUser> Users { get; set; }
        public virtual IDbSet<IdentityRole> Roles { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            if (modelBuilder == null) throw new ArgumentNullException("modelBuilder");

            // Only users, user-roles and roles are mapped. Unlike the package, there are no
            // AspNetUserClaims or AspNetUserLogins tables and no unique UserNameIndex or
            // RoleNameIndex. The context also does not check for duplicate user or role names
            // before saving.
            var user = modelBuilder.Entity<TUser>().ToTable("AspNetUsers");
            user.HasKey(u => u.Id);
            user.HasMany(u => u.Roles).WithRequired().HasForeignKey(ur => ur.UserId);
            user.Property(u => u.UserName).IsRequired().HasMaxLength(256);
            user.Property(u => u.Email).HasMaxLength(256);

            modelBuilder.Entity<IdentityUserRole>().HasKey(r => new { r.UserId, r.RoleId }).ToTable("AspNetUserRoles");

            var role = modelBuilder.Entity<IdentityRole>().ToTable("AspNetRoles");
            role.HasKey(r => r.Id);
            role.Property(r => r.Name).IsRequired().HasMaxLength(256);
            role.HasMany(r => r.Users).WithRequired().HasForeignKey(ur => ur.RoleId);
        }
    }

    /// <summary>Users in an IdentityDbContext. Create, update and delete save at once; the other setters change
    /// the user in memory and are saved by the UserManager's following UpdateAsync.</summary>
    public class UserStore<TUser> :
        IUserStore<TUser>,
        IQueryableUserStore<TUser, string>,
        IUserPasswordStore<TUser, string>,
        IUserSecurityStampStore<TUser, string>,
        IUserEmailStore<TUser, string>,
        IUserRoleStore<TUser, string>,
        IUserLockoutStore<TUser, string>
        where TUser : IdentityUser
    {
        private readonly DbSet<TUser> users;
        private readonly DbSet<IdentityRole> roles;
        private readonly DbSet<IdentityUserRole> userRoles;
        private bool disposed;

        public UserStore(DbContext context)
        {
            if (context == null) throw new ArgumentNullException("context");
            Context = context;
            AutoSaveChanges = true;
            users = context.Set<TUser>();
            roles = context.Set<IdentityRole>();
            userRoles = context.Set<IdentityUserRole>();
        }

        public DbContext Context { get; private set; }
        public bool DisposeContext { get; set; }
        public bool AutoSaveChanges { get; set; }
        public IQueryable<TUser> Users { get { return users; } }

        private void SaveChanges()
        {
            if (AutoSaveChanges) Context.SaveChanges();
        }

        private void ThrowIfDisposed()
        {
            if (disposed) throw new ObjectDisposedException(GetType().Name);
        }

        private static void Check(TUser user)
        {
            if (user == null) throw new ArgumentNullException("user");
        }

        #region IUserStore
        public virtual Task CreateAsync(TUser user)
        {
            ThrowIfDisposed(); Check(user);
            users.Add(user);
            SaveChanges();
            return Task.FromResult(0);
        }

        public virtual Task UpdateAsync(TUser user)
        {
            ThrowIfDisposed(); Check(user);
            var entry = Context.Entry(user);
            if (entry.State == EntityState.Detached) entry.State = EntityState.Modified;
            SaveChanges();
            return Task.FromResult(0);
        }

        public virtual Task DeleteAsync(TUser user)
        {
            ThrowIfDisposed(); Check(user);
            if (Context.Entry(user).State == EntityState.Detached) users.Attach(user);
            users.Remove(user);
            SaveChanges();
            return Task.FromResult(0);
        }

        public virtual Task<TUser> FindByIdAsync(string userId)
        {
            ThrowIfDisposed();
            return Task.FromResult(userId == null ? null : users.FirstOrDefault(u => u.Id == userId));
        }

        public virtual Task<TUser> FindByNameAsync(string userName)
        {
            ThrowIfDisposed();
            if (userName == null) return Task.FromResult<TUser>(null);
            // AspNetUsers.UserName is COLLATE NOCASE (Schema.sql), as SQL Server's default collation ignores case.
            return Task.FromResult(users.FirstOrDefault(u => u.UserName == userName));
        }
        #endregion

        #region Password, security stamp, email
        /// <summary>
        /// These members and the lockout members below check only for a null user and skip the
        /// disposal check. They keep working after Dispose, where the package's store throws
        /// ObjectDisposedException from each of them.
        /// </summary>
        public Task SetPasswordHashAsync(TUser user, string passwordHash) { Check(user); user.PasswordHash = passwordHash; return Task.FromResult(0); }
        public Task<string> GetPasswordHashAsync(TUser user) { Check(user); return Task.FromResult(user.PasswordHash); }
        public Task<bool> HasPasswordAsync(TUser user) { Check(user); return Task.FromResult(user.PasswordHash != null); }
        public Task SetSecurityStampAsync(TUser user, string stamp) { Check(user); user.SecurityStamp = stamp; return Task.FromResult(0); }
        public Task<string> GetSecurityStampAsync(TUser user) { Check(user); return Task.FromResult(user.SecurityStamp); }
        public Task<string> GetEmailAsync(TUser user) { Check(user); return Task.FromResult(user.Email); }

        public Task<TUser> FindByEmailAsync(string email)
        {
            ThrowIfDisposed();
            if (email == null) return Task.FromResult<TUser>(null);
            return Task.FromResult(users.FirstOrDefault(u => u.Email == email));
        }
        #endregion

        #region Roles
        private IdentityRole FindRole(string roleName)
        {
            if (string.IsNullOrWhiteSpace(roleName)) throw new ArgumentException("Value cannot be null or empty.", "roleName");
            return roles.FirstOrDefault(r => r.Name == roleName);
        }

        public virtual Task AddToRoleAsync(TUser user, string roleName)
        {
            ThrowIfDisposed(); Check(user);
            var role = FindRole(roleName);
            if (role == null) throw new InvalidOperationException(string.Format("Role {0} does not exist.", roleName));
            userRoles.Add(new IdentityUserRole { UserId = user.Id, RoleId = role.Id });
            return Task.FromResult(0);
        }

        public virtual Task RemoveFromRoleAsync(TUser user, string roleName)
        {
            ThrowIfDisposed(); Check(user);
            var role = FindRole(roleName);
            if (role != null)
            {
                var link = userRoles.FirstOrDefault(ur => ur.UserId == user.Id && ur.RoleId == role.Id);
                if (link != null) userRoles.Remove(link);
            }
            return Task.FromResult(0);
        }

        public virtual Task<IList<string>> GetRolesAsync(TUser user)
        {
            ThrowIfDisposed(); Check(user);
            var userId = user.Id;
            IList<string> names = (from ur in userRoles
                                   join r in roles on ur.RoleId equals r.Id
                                   where ur.UserId == userId
                                   select r.Name).ToList();
            return Task.FromResult(names);
        }

        public virtual Task<bool> IsInRoleAsync(TUser user, string roleName)
        {
            ThrowIfDisposed(); Check(user);
            var role = FindRole(roleName);
            var userId = user.Id;
            return Task.FromResult(role != null && userRoles.Any(ur => ur.UserId == userId && ur.RoleId == role.Id));
        }
        #endregion

        #region Lockout
        public Task<DateTimeOffset> GetLockoutEndDateAsync(TUser user)
        {
            Check(user);
            return Task.FromResult(user.LockoutEndDateUtc.HasValue
                ? new DateTimeOffset(DateTime.SpecifyKind(user.LockoutEndDateUtc.Value, DateTimeKind.Utc))
                : new DateTimeOffset());
        }

        public Task SetLockoutEndDateAsync(TUser user, DateTimeOffset lockoutEnd)
        {
            Check(user);
            user.LockoutEndDateUtc = lockoutEnd == DateTimeOffset.MinValue ? (DateTime?)null : lockoutEnd.UtcDateTime;
            return Task.FromResult(0);
        }

        public Task<int> IncrementAccessFailedCountAsync(TUser user) { Check(user); user.AccessFailedCount++; return Task.FromResult(user.AccessFailedCount); }
        public Task ResetAccessFailedCountAsync(TUser user) { Check(user); user.AccessFailedCount = 0; return Task.FromResult(0); }
        public Task<int> GetAccessFailedCountAsync(TUser user) { Check(user); return Task.FromResult(user.AccessFailedCount); }
        public Task<bool> GetLockoutEnabledAsync(TUser user) { Check(user); return Task.FromResult(user.LockoutEnabled); }
        public Task SetLockoutEnabledAsync(TUser user, bool enabled) { Check(user); user.LockoutEnabled = enabled; return Task.FromResult(0); }
        #endregion

        public void Dispose()
        {
            if (DisposeContext && !disposed) Context.Dispose();
            disposed = true;
        }
    }
}
