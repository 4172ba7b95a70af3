using System.ComponentModel.DataAnnotations;

namespace TELRANOR.Web.Models
{
    public class CourseViewModel
    {
        public int ID { get; set; }

        [Required]
        public string Name { get; set; }

        public int GradeGroupId { get; set; }

        public bool Active { get; set; }
    }
}
