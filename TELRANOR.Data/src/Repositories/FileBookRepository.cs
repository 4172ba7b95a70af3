/*
 * File book repository: no members of its own; it relies entirely on IRepository and
 * RepositoryBase for every operation.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface IFileBookRepository : IRepository<FileBook>
    {
    }

    public class FileBookRepository : RepositoryBase<FileBook>, IFileBookRepository
    {
        public FileBookRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
