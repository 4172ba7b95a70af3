/*
 * Maps a menu entry with its Url to Menus. MenuGroupId is the foreign key behind MenuGroup, and
 * groups reach menus through ApplicationGroupMenu rows.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("Menus")]
    public class Menu : Auditable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public string Name { get; set; }

        public string Url { get; set; }

        public int MenuGroupId { get; set; }

        [ForeignKey("MenuGroupId")]
        public virtual MenuGroup MenuGroup { get; set; }
    }
}
