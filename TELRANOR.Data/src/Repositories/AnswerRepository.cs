/*
 * Answer repository: the interface and class add no members, so every operation comes from
 * IRepository and RepositoryBase over the given factory.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface IAnswerRepository : IRepository<Answer>
    {
    }

    public class AnswerRepository : RepositoryBase<Answer>, IAnswerRepository
    {
        public AnswerRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
