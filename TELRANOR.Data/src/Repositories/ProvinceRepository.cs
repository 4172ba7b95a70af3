/*
 * Gives Province rows the inherited RepositoryBase operations, passing the IDbFactory to the base.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public class ProvinceRepository : RepositoryBase<Province>, IProvinceRepository
    {
        public ProvinceRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
