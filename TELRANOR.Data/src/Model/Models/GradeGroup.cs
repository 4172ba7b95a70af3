/*
 * Maps a grade group to GradeGroups. SchoolId backs the School navigation, so a dotted include
 * such as "GradeGroup.School" loads both levels from a Grade.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("GradeGroups")]
    public class GradeGroup : Auditable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public string Name { get; set; }

        public int Number { get; set; }

        public int SchoolId { get; set; }

        [ForeignKey("SchoolId")]
        public virtual School School { get; set; }
    }
}
