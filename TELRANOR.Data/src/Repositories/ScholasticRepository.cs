/*
 * Gives Scholastic rows the inherited RepositoryBase operations, passing the IDbFactory to the
 * base.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public class ScholasticRepository : RepositoryBase<Scholastic>, IScholasticRepository
    {
        public ScholasticRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
