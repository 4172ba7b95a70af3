/*
 * Type library repository: no members of its own; it relies entirely on IRepository and
 * RepositoryBase.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface ITypeLibraryRepository : IRepository<TypeLibrary>
    {
    }

    public class TypeLibraryRepository : RepositoryBase<TypeLibrary>, ITypeLibraryRepository
    {
        public TypeLibraryRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
