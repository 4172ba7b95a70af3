/*
 * Score repository: the interface and class add no members beyond the generic IRepository and
 * RepositoryBase operations.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface IScoreRepository : IRepository<Score>
    {
    }

    public class ScoreRepository : RepositoryBase<Score>, IScoreRepository
    {
        public ScoreRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
