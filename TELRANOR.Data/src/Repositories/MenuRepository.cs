/*
 * Adds a query returning active menus, with MenuGroup included, that are linked through
 * ApplicationGroupMenus to any of the given group ids.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace TELRANOR.Data.Repositories
{
    public interface IMenuRepository : IRepository<Menu>
    {
        IEnumerable<Menu> GetListMenuByListGroupId(List<int> groupIds);
    }

    public class MenuRepository : RepositoryBase<Menu>, IMenuRepository
    {
        public MenuRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }

        public IEnumerable<Menu> GetListMenuByListGroupId(List<int> groupIds)
        {
            // Left unexecuted, so it becomes a subquery of the menu query and both run in one
            // round trip at ToList.
            var menuIds = DbContext.ApplicationGroupMenus
                .Where(x => groupIds.Contains(x.GroupId))
                .Select(x => x.MenuId);

            // Filtering Menus by id instead of joining lists each menu once, even when several
            // given groups link to it. An empty groupIds list returns an empty result.
            return DbContext.Menus.Include(x => x.MenuGroup)
                .Where(x => x.Active && menuIds.Contains(x.ID))
                .ToList();
        }
    }
}
