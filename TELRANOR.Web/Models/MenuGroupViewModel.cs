namespace TELRANOR.Web.Models
{
    public class MenuGroupViewModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public bool Active { get; set; }
    }
}
