namespace TELRANOR.Web.Models
{
    public class MenuViewModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Url { get; set; }

        public int MenuGroupId { get; set; }

        public bool Active { get; set; }
    }
}
