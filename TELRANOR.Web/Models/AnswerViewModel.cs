namespace TELRANOR.Web.Models
{
    public class AnswerViewModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Content { get; set; }

        public bool Correct { get; set; }

        public int QuestionId { get; set; }
    }
}
