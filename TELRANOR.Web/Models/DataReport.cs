namespace TELRANOR.Web.Models
{
    public class DataReport
    {
        public string Name { get; set; }

        public int Number { get; set; }
    }
}
