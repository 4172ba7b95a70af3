/*
 * Maps a library file to FileLibraries. TypeLibraryId uses the IDs that the TypeLibraryId enum
 * names (1 Video up to 7 Document), and CourseId and TopicId are plain integer references.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("FileLibraries")]
    public class FileLibrary : Auditable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public string Name { get; set; }

        public double Size { get; set; }

        public int TypeLibraryId { get; set; }

        public string Path { get; set; }

        public int CourseId { get; set; }

        public int TopicId { get; set; }

        public string PreviewImage { get; set; }
    }
}
