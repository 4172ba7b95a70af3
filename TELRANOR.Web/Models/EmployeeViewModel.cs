using System;

namespace TELRANOR.Web.Models
{
    public class EmployeeViewModel
    {
        public int ID { get; set; }

        public string Code { get; set; }

        public string FullName { get; set; }

        public bool Male { get; set; }

        public DateTime BirthDay { get; set; }

        public string PhoneNumber { get; set; }

        public string Email { get; set; }

        public string EditorLink { get; set; }
    }
}
