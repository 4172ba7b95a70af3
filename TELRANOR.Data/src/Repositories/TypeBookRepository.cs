/*
 * Type book repository: no members of its own; every operation comes from IRepository and
 * RepositoryBase.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface ITypeBookRepository : IRepository<TypeBook>
    {
    }

    public class TypeBookRepository : RepositoryBase<TypeBook>, ITypeBookRepository
    {
        public TypeBookRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
