/*
 * Gives ApplicationUserGroup rows the inherited RepositoryBase operations, passing the IDbFactory
 * to the base and adding no queries.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public class ApplicationUserGroupRepository : RepositoryBase<ApplicationUserGroup>, IApplicationUserGroupRepository
    {
        public ApplicationUserGroupRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
