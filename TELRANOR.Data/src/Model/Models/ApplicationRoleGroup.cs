/*
 * Link row pairing a group with an Identity role. The composite key is (GroupId, RoleId), and
 * RoleId is a string like Identity role keys.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TELRANOR.Model.Models
{
    [Table("ApplicationRoleGroups")]
    public class ApplicationRoleGroup
    {
        [Key]
        [Column(Order = 1)]
        public int GroupId { get; set; }

        [Key]
        [Column(Order = 2)]
        public string RoleId { get; set; }
    }
}
