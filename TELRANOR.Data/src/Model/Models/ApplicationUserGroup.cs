/*
 * Link row placing an Identity user, keyed by the string UserId, in a group. The (UserId, GroupId)
 * key allows each membership only once.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TELRANOR.Model.Models
{
    [Table("ApplicationUserGroups")]
    public class ApplicationUserGroup
    {
        [Key]
        [Column(Order = 1)]
        public string UserId { get; set; }

        [Key]
        [Column(Order = 2)]
        public int GroupId { get; set; }
    }
}
