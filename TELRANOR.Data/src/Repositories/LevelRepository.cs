/*
 * Level repository: no members of its own; every operation comes from IRepository and
 * RepositoryBase.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface ILevelRepository : IRepository<Level>
    {
    }

    public class LevelRepository : RepositoryBase<Level>, ILevelRepository
    {
        public LevelRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
