/*
 * Maps a grade to Grades. GradeGroupId is the foreign key behind the GradeGroup navigation, while
 * ScholasticId refers to a Scholastic row as a plain integer, with no navigation.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("Grades")]
    public class Grade : Auditable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public string Name { get; set; }

        public string Prefix { get; set; }

        public string Description { get; set; }

        public int Number { get; set; }

        public int ScholasticId { get; set; }

        public int GradeGroupId { get; set; }

        [ForeignKey("GradeGroupId")]
        public virtual GradeGroup GradeGroup { get; set; }
    }
}
