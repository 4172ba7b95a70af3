/*
 * Gives UserGradeGroup rows the inherited RepositoryBase operations, passing the IDbFactory to the
 * base constructor.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public class UserGradeGroupRepository : RepositoryBase<UserGradeGroup>, IUserGradeGroupRepository
    {
        public UserGradeGroupRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
