/*
 * Link row assigning an Identity user to a course. (UserId, CourseId) is the composite key, and
 * CreateBy is its only audit field.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TELRANOR.Model.Models
{
    [Table("UserCourses")]
    public class UserCourse
    {
        [Key]
        [Column(Order = 1)]
        public string UserId { get; set; }

        [Key]
        [Column(Order = 2)]
        public int CourseId { get; set; }

        public string CreateBy { get; set; }
    }
}
