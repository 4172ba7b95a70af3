namespace TELRANOR.Web.Models
{
    public class GradeGroupViewModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public bool Active { get; set; }

        public int Number { get; set; }

        public int SchoolId { get; set; }
    }
}
