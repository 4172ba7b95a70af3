/*
 * Menu group repository: it declares nothing of its own and relies on the generic IRepository and
 * RepositoryBase operations.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface IMenuGroupRepository : IRepository<MenuGroup>
    {
    }

    public class MenuGroupRepository : RepositoryBase<MenuGroup>, IMenuGroupRepository
    {
        public MenuGroupRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
