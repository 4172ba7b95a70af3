/*
 * Type score repository: no members of its own; every operation comes from IRepository and
 * RepositoryBase.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface ITypeScoreRepository : IRepository<TypeScore>
    {
    }

    public class TypeScoreRepository : RepositoryBase<TypeScore>, ITypeScoreRepository
    {
        public TypeScoreRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
