using TELRANOR.Model.Models;
using TELRANOR.Web.Models;

namespace TELRANOR.Web.Infrastructure.Extensions
{
    public static class TopicExtensions
    {
        /// <summary>
        /// ID is overwritten from the view model along with Name and CourseId.
        /// </summary>
        public static void UpdateTopic(this Topic topic, TopicViewModel topicVm)
        {
            topic.ID = topicVm.ID;
            topic.Name = topicVm.Name;
            topic.CourseId = topicVm.CourseId;
        }
    }
}
