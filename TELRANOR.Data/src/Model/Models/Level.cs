/*
 * Maps a level to Levels, the table that ApplicationUser.LevelId refers to. It is separate from
 * LevelQuestion, which Question and ExamLevel use instead.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("Levels")]
    public class Level : Auditable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public string Name { get; set; }

        public int Value { get; set; }
    }
}
