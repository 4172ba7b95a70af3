/*
 * Gives Ward rows the inherited RepositoryBase operations, passing the IDbFactory to the base.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public class WardRepository : RepositoryBase<Ward>, IWardRepository
    {
        public WardRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
