/*
 * Maps one row of UserGrades, linking a string user id to an int grade id; the two together form
 * the composite key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TELRANOR.Model.Models
{
    [Table("UserGrades")]
    public class UserGrade
    {
        /// <summary>
        /// Column Order puts UserId first in the composite key. Entity Framework needs this order
        /// when more than one property carries Key.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        public string UserId { get; set; }

        [Key]
        [Column(Order = 2)]
        public int GradeId { get; set; }

        public string CreateBy { get; set; }
    }
}
