/*
 * Maps a book file to FileBooks. TypeBookId, TypeLessonId and CourseId are plain integers with no
 * declared foreign keys or navigations, and Size is a double.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("FileBooks")]
    public class FileBook : Auditable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public string Name { get; set; }

        public double Size { get; set; }

        public int TypeBookId { get; set; }

        public int TypeLessonId { get; set; }

        public string Path { get; set; }

        public int CourseId { get; set; }

        public string PreviewImage { get; set; }
    }
}
