/*
 * Puzzle repository: the interface and class add no members, so all operations come from
 * IRepository and RepositoryBase.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface IPuzzleRepository : IRepository<Puzzle>
    {
    }

    public class PuzzleRepository : RepositoryBase<Puzzle>, IPuzzleRepository
    {
        public PuzzleRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
