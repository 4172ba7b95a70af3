/*
 * Gives Topic rows the inherited RepositoryBase operations, passing the IDbFactory to the base.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public class TopicRepository : RepositoryBase<Topic>, ITopicRepository
    {
        public TopicRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
