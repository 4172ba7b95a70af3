using System.ComponentModel.DataAnnotations;

namespace TELRANOR.Web.Models
{
    public class LevelViewModel
    {
        public int ID { get; set; }

        [Required]
        public string Name { get; set; }

        public int Value { get; set; }
    }
}
