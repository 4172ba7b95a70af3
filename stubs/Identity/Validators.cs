// Stand-in for the NuGet package Microsoft.AspNet.Identity.Core (not served here) for TELRANOR:
// user and password validation.
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    public interface IIdentityValidator<in T>
    {
        Task<IdentityResult> ValidateAsync(T item);
    }

    public class UserValidator<TUser, TKey> : IIdentityValidator<TUser>
        where TUser : class, IUser<TKey>
        where TKey : IEquatable<TKey>
    {
        public UserValidator(UserManager<TUser, TKey> manager)
        {
            if (manager == null) throw new ArgumentNullException("manager");
            AllowOnlyAlphanumericUserNames = true;
            Manager = manager;
        }

        public bool AllowOnlyAlphanumericUserNames { get; set; }
        public bool RequireUniqueEmail { get; set; }
        private UserManager<TUser, TKey> Manager { get; set; }

        public virtual async Task<IdentityResult> ValidateAsync(TUser item)
        {
            if (item == null) throw new ArgumentNullException("item");
            var errors = new List<string>();
            if (string.IsNullOrWhiteSpace(item.UserName))
            {
                errors.Add("Name cannot be null or empty.");
            }
            else if (AllowOnlyAlphanumericUserNames && !Regex.IsMatch(item.UserName, @"^[A-Za-z0-9@_\.]+$"))
            {
                errors.Add(string.Format("User name {0} is invalid, can only contain letters or digits.", item.UserName));
            }
            else
            {
                var owner = await Manager.FindByNameAsync(item.UserName);
                if (owner != null && !owner.Id.Equals(item.Id))
                    errors.Add(string.Format("Name {0} is already taken.", item.UserName));
            }
            if (RequireUniqueEmail)
            {
                var email = await Manager.GetEmailStore().GetEmailAsync(item);
                if (string.IsNullOrWhiteSpace(email))
                {
                    errors.Add("Email cannot be null or empty.");
                }
                else
                {
                    try { new MailAddress(email); }
                    catch (FormatException) { errors.Add(string.Format("Email '{0}' is invalid.", email)); }
                    // The uniqueness lookup is skipped here whenever any error is already listed,
                    // a user-name error included, while Identity's own validator skips it only
                    // after an empty or malformed email.
                    if (errors.Count == 0)
                    {
                        var owner = await Manager.FindByEmailAsync(email);
                        if (owner != null && !owner.Id.Equals(item.Id))
                            errors.Add(string.Format("Email '{0}' is already taken.", email));
                    }
                }
            }
            return errors.Count > 0 ? IdentityResult.Failed(errors.ToArray()) : IdentityResult.Success;
        }
    }

    public class UserValidator<TUser> : UserValidator<TUser, string> where TUser : class, IUser<string>
    {
        public UserValidator(UserManager<TUser, string> manager) : base(manager) { }
    }

    public class PasswordValidator : IIdentityValidator<string>
    {
        /// <summary>
        /// Only a length rule exists in this stub; Identity's PasswordValidator also offers
        /// RequireDigit, RequireLowercase, RequireUppercase and RequireNonLetterOrDigit.
        /// </summary>
        public int RequiredLength { get; set; }

        public virtual Task<IdentityResult> ValidateAsync(string item)
        {
            if (item == null) throw new ArgumentNullException("item");
            var errors = new List<string>();
            if (string.IsNullOrWhiteSpace(item) || item.Length < RequiredLength)
                errors.Add(string.Format("Passwords must be at least {0} characters.", RequiredLength));
            return Task.FromResult(errors.Count == 0 ? IdentityResult.Success : IdentityResult.Failed(string.Join(" ", errors)));
        }
    }
}
