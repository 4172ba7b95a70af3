/*
 * Maps one row of UserGradeGroups, linking a string user id to an int grade group id; the two
 * together form the composite key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TELRANOR.Model.Models
{
    [Table("UserGradeGroups")]
    public class UserGradeGroup
    {
        [Key]
        [Column(Order = 1)]
        public string UserId { get; set; }

        [Key]
        [Column(Order = 2)]
        public int GradeGroupId { get; set; }

        public string CreateBy { get; set; }
    }
}
