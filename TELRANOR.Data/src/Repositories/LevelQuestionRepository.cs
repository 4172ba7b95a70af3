/*
 * Level question repository: the interface and class add no members beyond the generic IRepository
 * and RepositoryBase operations.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface ILevelQuestionRepository : IRepository<LevelQuestion>
    {
    }

    public class LevelQuestionRepository : RepositoryBase<LevelQuestion>, ILevelQuestionRepository
    {
        public LevelQuestionRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
