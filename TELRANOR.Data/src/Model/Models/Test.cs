/*
 * Maps a test to Tests with a Time and a View string. Questions attach to it through TestQuestion
 * rows, and exams through ExamTest rows.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("Tests")]
    public class Test : Auditable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public int Time { get; set; }

        public string View { get; set; }
    }
}
