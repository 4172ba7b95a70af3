/*
 * Adds a query that lists the roles assigned to a group by joining ApplicationRoles to
 * ApplicationRoleGroups where the role Id equals RoleId.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;
using System.Collections.Generic;
using System.Linq;

namespace TELRANOR.Data.Repositories
{
    public class ApplicationRoleRepository : RepositoryBase<ApplicationRole>, IApplicationRoleRepository
    {
        public ApplicationRoleRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }

        /// <summary>
        /// The query is returned unexecuted and runs on enumeration; roles with no link row for
        /// groupId are absent.
        /// </summary>
        public IEnumerable<ApplicationRole> GetListRoleByGroupId(int groupId)
        {
            var roles = DbContext.ApplicationRoles
                .Join(DbContext.ApplicationRoleGroups,
                    g => g.Id,
                    ug => ug.RoleId,
                    (g, ug) => new { g, ug })
                .Where(h => h.ug.GroupId == groupId)
                .Select(h => h.g);

            return roles;
        }
    }
}
