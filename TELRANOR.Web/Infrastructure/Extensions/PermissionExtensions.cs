using System;
using TELRANOR.Model.Models;
using TELRANOR.Web.Models;

namespace TELRANOR.Web.Infrastructure.Extensions
{
    public static class PermissionExtensions
    {
        /// <summary>
        /// Copies every field of the view model, ID included, onto employee.
        /// </summary>
        public static void UpdateEmployee(this Employee employee, EmployeeViewModel employeeVm)
        {
            employee.ID = employeeVm.ID;
            employee.Code = employeeVm.Code;
            employee.FullName = employeeVm.FullName;
            employee.Male = employeeVm.Male;
            employee.BirthDay = employeeVm.BirthDay;
            employee.PhoneNumber = employeeVm.PhoneNumber;
            employee.Email = employeeVm.Email;
            employee.EditorLink = employeeVm.EditorLink;
        }

        public static void UpdateApplicationRole(this ApplicationRole applicationRole, ApplicationRoleViewModel applicationRoleVm, string action)
        {
            // Only the exact, case-sensitive action "add" gets a fresh GUID string as Id and
            // ignores applicationRoleVm.Id; any other action keeps the view model's Id.
            applicationRole.Id = action == "add" ? Guid.NewGuid().ToString() : applicationRoleVm.Id;
            applicationRole.Name = applicationRoleVm.Name;
            applicationRole.Description = applicationRoleVm.Description;
        }

        public static void UpdateApplicationGroup(this ApplicationGroup applicationGroup, ApplicationGroupViewModel applicationGroupVm)
        {
            applicationGroup.ID = applicationGroupVm.ID;
            applicationGroup.Name = applicationGroupVm.Name;
        }

        /// <summary>
        /// Lockout settings are not copied, so applicationUser keeps its own LockoutEnabled and
        /// LockoutEndDateUtc.
        /// </summary>
        public static void UpdateApplicationUser(this ApplicationUser applicationUser, ApplicationUserViewModel applicationUserVm, string action)
        {
            applicationUser.Id = applicationUserVm.Id;
            applicationUser.Email = applicationUserVm.Email;
            applicationUser.UserName = applicationUserVm.UserName;
            applicationUser.PhoneNumber = applicationUserVm.PhoneNumber;
            applicationUser.LevelId = applicationUserVm.LevelId;
            applicationUser.EmployeeId = applicationUserVm.EmployeeId;
        }
    }
}
