/*
 * File repository: no members of its own; all operations come from IRepository and RepositoryBase.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface IFileRepository : IRepository<File>
    {
    }

    public class FileRepository : RepositoryBase<File>, IFileRepository
    {
        public FileRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
