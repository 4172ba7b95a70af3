/*
 * Maps a question type to TypeQuestions. Choice is a per-type flag, and both LevelQuestion and
 * Question refer to it through TypeId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("TypeQuestions")]
    public class TypeQuestion : Auditable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public string Name { get; set; }

        public bool Choice { get; set; }

        public int DisplayOrder { get; set; }
    }
}
