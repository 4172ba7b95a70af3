/*
 * Maps a named session to PuzzleSessions. Puzzle rows point at its ID through their nullable
 * SessionID, with no declared foreign key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TELRANOR.Model.Models
{
    [Table("PuzzleSessions")]
    public class PuzzleSession
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public string SessionName { get; set; }
    }
}
