/*
 * Maps a staff record to Employees, the row that ApplicationUser.EmployeeId points to. BirthDay is
 * a non-nullable DateTime, so if it is never set it is saved as DateTime.MinValue, not null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("Employees")]
    public class Employee : Auditable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public string Code { get; set; }

        public string FullName { get; set; }

        public bool Male { get; set; }

        public DateTime BirthDay { get; set; }

        public string PhoneNumber { get; set; }

        public string Email { get; set; }

        public string EditorLink { get; set; }

        public string ApproveBy { get; set; }
    }
}
