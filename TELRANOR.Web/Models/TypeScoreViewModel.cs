/*
 * Form model for a score type whose Name is required.
 */
using System.ComponentModel.DataAnnotations;

namespace TELRANOR.Web.Models
{
    public class TypeScoreViewModel
    {
        public int ID { get; set; }

        [Required]
        public string Name { get; set; }
    }
}
