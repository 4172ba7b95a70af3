/*
 * Maps a question to Questions, classified by TypeId (TypeQuestion), LevelId (LevelQuestion) and a
 * plain TopicId, with Answer rows pointing back through QuestionId. Point is a decimal here,
 * unlike the int Point on QuestionEssay. Both navigations stay null unless included, e.g. new[] {
 * "TypeQuestion", "LevelQuestion" }.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("Questions")]
    public class Question : Auditable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public string Name { get; set; }

        public string Content { get; set; }

        public int TypeId { get; set; }

        public int LevelId { get; set; }

        public int TopicId { get; set; }

        public bool ManyAnswer { get; set; }

        public int LineNumber { get; set; }

        public decimal Point { get; set; }

        [ForeignKey("TypeId")]
        public virtual TypeQuestion TypeQuestion { get; set; }

        [ForeignKey("LevelId")]
        public virtual LevelQuestion LevelQuestion { get; set; }
    }
}
