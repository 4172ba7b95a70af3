/*
 * Maps a question level to LevelQuestions. Each level belongs to a TypeQuestion through the TypeId
 * foreign key, and DisplayOrder is an integer that callers can sort by.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("LevelQuestions")]
    public class LevelQuestion : Auditable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public string Name { get; set; }

        public int TypeId { get; set; }

        public int DisplayOrder { get; set; }

        [ForeignKey("TypeId")]
        public virtual TypeQuestion TypeQuestion { get; set; }
    }
}
