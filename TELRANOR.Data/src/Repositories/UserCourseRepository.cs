/*
 * Gives UserCourse rows the inherited RepositoryBase operations, passing the IDbFactory to the
 * base.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public class UserCourseRepository : RepositoryBase<UserCourse>, IUserCourseRepository
    {
        public UserCourseRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
