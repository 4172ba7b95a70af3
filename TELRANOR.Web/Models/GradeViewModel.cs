namespace TELRANOR.Web.Models
{
    public class GradeViewModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public int GradeGroupId { get; set; }

        public bool Active { get; set; }

        public string Prefix { get; set; }

        public int Number { get; set; }

        public int ScholasticId { get; set; }
    }
}
