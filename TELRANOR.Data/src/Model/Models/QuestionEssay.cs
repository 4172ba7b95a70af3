/*
 * Maps an essay item to QuestionEssays. It is attached directly to an exam through ExamId, not
 * through tests, and Point is a whole-number int.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("QuestionEssays")]
    public class QuestionEssay : Auditable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public string Name { get; set; }

        public string Content { get; set; }

        public int ExamId { get; set; }

        public int Point { get; set; }
    }
}
