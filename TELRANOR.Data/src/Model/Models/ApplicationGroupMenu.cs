/*
 * Link row pairing a group with a menu. GroupId and MenuId form a composite key, so each pair can
 * be stored only once.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TELRANOR.Model.Models
{
    [Table("ApplicationGroupMenus")]
    public class ApplicationGroupMenu
    {
        [Key]
        [Column(Order = 1)]
        public int GroupId { get; set; }

        [Key]
        [Column(Order = 2)]
        public int MenuId { get; set; }
    }
}
