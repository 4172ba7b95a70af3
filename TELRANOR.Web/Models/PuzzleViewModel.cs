namespace TELRANOR.Web.Models
{
    public class PuzzleViewModel
    {
        public int ID { get; set; }

        public string Suggest { get; set; }

        public string Answer { get; set; }

        public int? SessionID { get; set; }
    }
}
