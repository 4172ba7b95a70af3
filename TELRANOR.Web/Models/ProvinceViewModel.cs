using System.ComponentModel.DataAnnotations;

namespace TELRANOR.Web.Models
{
    public class ProvinceViewModel
    {
        public int ID { get; set; }

        [Required]
        public string Code { get; set; }

        [Required]
        public string Name { get; set; }
    }
}
