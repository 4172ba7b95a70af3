/*
 * Gives ApplicationGroupMenu rows the inherited RepositoryBase operations, passing the IDbFactory
 * to the base and adding no queries.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public class ApplicationGroupMenuRepository : RepositoryBase<ApplicationGroupMenu>, IApplicationGroupMenuRepository
    {
        public ApplicationGroupMenuRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
