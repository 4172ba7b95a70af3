using System;

namespace TELRANOR.Web.Models
{
    public class ApplicationUserViewModel
    {
        public string Id { get; set; }

        public int EmployeeId { get; set; }

        public int LevelId { get; set; }

        public string UserName { get; set; }

        public string Email { get; set; }

        public string PhoneNumber { get; set; }

        /// <summary>
        /// UpdateApplicationUser copies neither lockout field.
        /// </summary>
        public bool LockoutEnabled { get; set; }

        public DateTime? LockoutEndDateUtc { get; set; }
    }
}
