/*
 * File library repository: the interface and class add no members beyond the generic IRepository
 * and RepositoryBase operations.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface IFileLibraryRepository : IRepository<FileLibrary>
    {
    }

    public class FileLibraryRepository : RepositoryBase<FileLibrary>, IFileLibraryRepository
    {
        public FileLibraryRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
