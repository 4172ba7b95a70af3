/*
 * Gives UserGrade rows the inherited RepositoryBase operations, passing the IDbFactory to the
 * base.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public class UserGradeRepository : RepositoryBase<UserGrade>, IUserGradeRepository
    {
        public UserGradeRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
