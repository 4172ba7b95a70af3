/*
 * Type lesson plan repository: the interface and class add no members beyond the generic
 * IRepository and RepositoryBase operations.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface ITypeLessonPlanRepository : IRepository<TypeLessonPlan>
    {
    }

    public class TypeLessonPlanRepository : RepositoryBase<TypeLessonPlan>, ITypeLessonPlanRepository
    {
        public TypeLessonPlanRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
