/*
 * Form model for a question type, where model validation requires only Name.
 */
using System.ComponentModel.DataAnnotations;

namespace TELRANOR.Web.Models
{
    public class TypeQuestionViewModel
    {
        public int ID { get; set; }

        [Required]
        public string Name { get; set; }

        public bool Choice { get; set; }

        public int DisplayOrder { get; set; }
    }
}
