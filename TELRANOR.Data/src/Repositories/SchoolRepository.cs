/*
 * Gives School rows the inherited RepositoryBase operations, passing the IDbFactory to the base.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public class SchoolRepository : RepositoryBase<School>, ISchoolRepository
    {
        public SchoolRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
