/*
 * Adds a query that lists the groups a user belongs to by joining ApplicationGroups to
 * ApplicationUserGroups on the group ID.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;
using System.Collections.Generic;
using System.Linq;

namespace TELRANOR.Data.Repositories
{
    public class ApplicationGroupRepository : RepositoryBase<ApplicationGroup>, IApplicationGroupRepository
    {
        public ApplicationGroupRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }

        /// <summary>
        /// The query is deferred and runs only when enumerated; a group linked twice to one user
        /// appears twice.
        /// </summary>
        public IEnumerable<ApplicationGroup> GetListGroupByUserId(string userId)
        {
            var ListGroup = DbContext.ApplicationGroups
                .Join(DbContext.ApplicationUserGroups,
                    g => g.ID,
                    ug => ug.GroupId,
                    (g, ug) => new { g, ug })
                .Where(h => h.ug.UserId == userId)
                .Select(h => h.g);

            return ListGroup;
        }
    }
}
