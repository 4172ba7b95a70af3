namespace TELRANOR.Web.Models
{
    public class LevelViewModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public int Value { get; set; }
    }
}
