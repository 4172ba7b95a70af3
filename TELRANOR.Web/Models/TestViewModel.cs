/*
 * A plain data holder for a test, with no validation attributes on any property.
 */
namespace TELRANOR.Web.Models
{
    public class TestViewModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public int Time { get; set; }

        public string View { get; set; }
    }
}
