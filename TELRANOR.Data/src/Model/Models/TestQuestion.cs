/*
 * Link row putting a Question in a Test, with its own generated ID besides TestId and QuestionId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TELRANOR.Model.Models
{
    [Table("TestQuestions")]
    public class TestQuestion
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public int TestId { get; set; }

        public int QuestionId { get; set; }
    }
}
