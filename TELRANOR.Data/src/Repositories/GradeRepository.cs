/*
 * Adds a query that lists the grades tied to a user by joining Grades to UserGrades on the grade
 * ID and matching UserId.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;
using System.Collections.Generic;
using System.Linq;

namespace TELRANOR.Data.Repositories
{
    public class GradeRepository : RepositoryBase<Grade>, IGradeRepository
    {
        public GradeRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }

        /// <summary>
        /// The query is left deferred; grades with no UserGrades row for userId are excluded.
        /// </summary>
        public IEnumerable<Grade> GetListGradeUserId(string userId)
        {
            var ListGrades = DbContext.Grades
                .Join(DbContext.UserGrades,
                    g => g.ID,
                    ug => ug.GradeId,
                    (g, ug) => new { g, ug})
                .Where(h => h.ug.UserId == userId)
                .Select(h => h.g);

            return ListGrades;
        }
    }
}
