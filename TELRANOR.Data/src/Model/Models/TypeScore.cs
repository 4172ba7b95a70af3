using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("TypeScores")]
    public class TypeScore : Auditable
    {
        // Loại điểm của bảng điểm (Score.Type): học kỳ 1, học kỳ 2, cả năm
        public const int HK1 = 1;
        public const int HK2 = 2;
        public const int CN = 3;

        /// <summary>
        /// HK1, HK2 and CN are fixed numbers while ID is generated. The seeded rows must therefore
        /// receive matching IDs.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public string Name { get; set; }
    }
}
