namespace TELRANOR.Web.Models
{
    public class QuestionViewModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Content { get; set; }

        public int TypeId { get; set; }

        public int LevelId { get; set; }

        public int TopicId { get; set; }

        public bool ManyAnswer { get; set; }

        public int LineNumber { get; set; }

        public decimal Point { get; set; }

        public string CreateBy { get; set; }

        public bool Active { get; set; }
    }
}
