/*
 * Link row placing a Student in a Grade, with its own generated ID and both navigations. Because
 * lazy loading is off, load those with includes such as new[] { "Student", "Grade" }.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("StudentGrades")]
    public class StudentGrade : Auditable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public int StudentId { get; set; }

        public int GradeId { get; set; }

        [ForeignKey("StudentId")]
        public virtual Student Student { get; set; }

        [ForeignKey("GradeId")]
        public virtual Grade Grade { get; set; }
    }
}
