/*
 * Adds a query that lists a user's courses by joining Courses to UserCourses on the course ID and
 * keeping rows whose UserId matches.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;
using System.Collections.Generic;
using System.Linq;

namespace TELRANOR.Data.Repositories
{
    public class CourseRepository : RepositoryBase<Course>, ICourseRepository
    {
        public CourseRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }

        /// <summary>
        /// The query is deferred until enumerated; a course with two UserCourses rows for the user
        /// is returned twice.
        /// </summary>
        public IEnumerable<Course> GetListCourseByUserId(string userId)
        {
            var ListCourse = DbContext.Courses
                .Join(DbContext.UserCourses,
                    g => g.ID,
                    ug => ug.CourseId,
                    (g, ug) => new { g, ug })
                .Where(h => h.ug.UserId == userId)
                .Select(h => h.g);

            return ListCourse;
        }
    }
}
