/*
 * Maps one puzzle entry, a Suggest text and its Answer text, to Puzzles. SessionID is nullable, so
 * a puzzle may belong to no PuzzleSession.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("Puzzles")]
    public class Puzzle : Auditable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public string Suggest { get; set; }

        public string Answer { get; set; }

        public int? SessionID { get; set; }
    }
}
