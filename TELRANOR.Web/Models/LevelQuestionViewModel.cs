using System.ComponentModel.DataAnnotations;

namespace TELRANOR.Web.Models
{
    public class LevelQuestionViewModel
    {
        public int ID { get; set; }

        [Required]
        public string Name { get; set; }

        public int TypeId { get; set; }

        public int DisplayOrder { get; set; }
    }
}
