/*
 * Puzzle session repository: no members of its own; it relies entirely on the generic IRepository
 * and RepositoryBase operations.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface IPuzzleSessionRepository : IRepository<PuzzleSession>
    {
    }

    public class PuzzleSessionRepository : RepositoryBase<PuzzleSession>, IPuzzleSessionRepository
    {
        public PuzzleSessionRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
