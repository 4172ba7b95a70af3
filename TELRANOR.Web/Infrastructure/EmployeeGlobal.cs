using System;
using System.Collections.Generic;
using TELRANOR.Web.Models;

namespace TELRANOR.Web
{
    /// <summary>The signed-in employee, kept in the Session.</summary>
    public class EmployeeGlobal
    {
        public int ID { get; set; }

        public string Code { get; set; }

        public string FullName { get; set; }

        public bool Male { get; set; }

        /// <summary>
        /// Not nullable; holds DateTime.MinValue until assigned.
        /// </summary>
        public DateTime BirthDay { get; set; }

        public string PhoneNumber { get; set; }

        public string Email { get; set; }

        public string EditorLink { get; set; }

        /// <summary>
        /// These lists stay null until assigned; this class does not create them.
        /// </summary>
        public List<GradeGroupViewModel> GradeGroups { get; set; }

        public List<CourseViewModel> Courses { get; set; }

        public List<GradeViewModel> Grades { get; set; }
    }
}
