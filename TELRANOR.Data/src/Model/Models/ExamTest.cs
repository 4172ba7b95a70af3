/*
 * Link row tying a test to an exam. Unlike the composite-key link tables, it has its own generated
 * ID besides ExamId and TestId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TELRANOR.Model.Models
{
    [Table("ExamTests")]
    public class ExamTest
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public int ExamId { get; set; }

        public int TestId { get; set; }
    }
}
