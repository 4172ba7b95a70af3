/*
 * Exam level repository: it declares no members of its own and relies entirely on IRepository and
 * RepositoryBase.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface IExamLevelRepository : IRepository<ExamLevel>
    {
    }

    public class ExamLevelRepository : RepositoryBase<ExamLevel>, IExamLevelRepository
    {
        public ExamLevelRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
