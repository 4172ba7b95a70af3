/*
 * Maps a named Scholastic period, with FromTime and ToTime bounds, to Scholastics. Both bounds are
 * non-nullable DateTime values, and Grade and Score rows refer to it through ScholasticId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("Scholastics")]
    public class Scholastic : Auditable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public string Name { get; set; }

        public DateTime FromTime { get; set; }

        public DateTime ToTime { get; set; }
    }
}
