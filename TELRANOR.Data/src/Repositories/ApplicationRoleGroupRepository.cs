/*
 * Gives ApplicationRoleGroup rows the inherited RepositoryBase operations, passing the IDbFactory
 * to the base and adding no queries.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public class ApplicationRoleGroupRepository : RepositoryBase<ApplicationRoleGroup>, IApplicationRoleGroupRepository
    {
        public ApplicationRoleGroupRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
