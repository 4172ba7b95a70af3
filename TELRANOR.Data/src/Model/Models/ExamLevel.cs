/*
 * One row of an exam's make-up, pairing a question level and a topic with a Number for its ExamId.
 * LevelId is the foreign key to LevelQuestion, not to the Levels table.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("ExamLevels")]
    public class ExamLevel : Auditable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public int ExamId { get; set; }

        public int LevelId { get; set; }

        public int TopicId { get; set; }

        public int Number { get; set; }

        [ForeignKey("LevelId")]
        public virtual LevelQuestion LevelQuestion { get; set; }
    }
}
