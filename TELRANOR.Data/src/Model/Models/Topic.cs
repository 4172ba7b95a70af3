/*
 * Maps a topic under a course through CourseId. Question, ExamLevel, File and FileLibrary rows
 * point to it through TopicId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("Topics")]
    public class Topic : Auditable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public string Name { get; set; }

        public int CourseId { get; set; }
    }
}
