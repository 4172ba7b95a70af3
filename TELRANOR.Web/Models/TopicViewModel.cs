/*
 * A plain data holder that links a topic to its course by CourseId.
 */
namespace TELRANOR.Web.Models
{
    public class TopicViewModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public int CourseId { get; set; }
    }
}
