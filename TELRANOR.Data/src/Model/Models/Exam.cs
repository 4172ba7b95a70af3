/*
 * Maps an exam definition to Exams. NumberTest, Time and both point fields are plain integers.
 * ExamLevel, QuestionEssay and ExamTest rows point back to it through their ExamId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("Exams")]
    public class Exam : Auditable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public int NumberTest { get; set; }

        public int Time { get; set; }

        public string View { get; set; }

        public int PointChoice { get; set; }

        public int PointEssay { get; set; }
    }
}
