/*
 * Extends the generic grade group repository with one query: the grade groups linked to a given
 * user through UserGradeGroups.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;
using System.Collections.Generic;
using System.Linq;

namespace TELRANOR.Data.Repositories
{
    public interface IGradeGroupRepository : IRepository<GradeGroup>
    {
        IEnumerable<GradeGroup> GetListGradeGroupUserId(string userId);
    }

    public class GradeGroupRepository : RepositoryBase<GradeGroup>, IGradeGroupRepository
    {
        public GradeGroupRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }

        public IEnumerable<GradeGroup> GetListGradeGroupUserId(string userId)
        {
            // Inner join of GradeGroups.ID to UserGradeGroups.GradeGroupId, keeping only rows for
            // this user. The query is returned unexecuted, so it runs when enumerated and needs
            // the context still open at that point.
            var ListGradeGroups = DbContext.GradeGroups
                .Join(DbContext.UserGradeGroups,
                    g => g.ID,
                    ug => ug.GradeGroupId,
                    (g, ug) => new { g, ug })
                .Where(h => h.ug.UserId == userId)
                .Select(h => h.g);

            return ListGradeGroups;
        }
    }
}
