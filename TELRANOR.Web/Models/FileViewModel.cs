using System;

namespace TELRANOR.Web.Models
{
    public class FileViewModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Author { get; set; }

        public int Size { get; set; }

        public int TypeLibraryId { get; set; }

        public int Category { get; set; }

        public string Path { get; set; }

        public int CourseId { get; set; }

        public int TopicId { get; set; }

        public string Description { get; set; }

        public string ApproveBy { get; set; }

        public string PreviewImage { get; set; }

        public DateTime? CreateDate { get; set; }

        public bool Active { get; set; }
    }
}
