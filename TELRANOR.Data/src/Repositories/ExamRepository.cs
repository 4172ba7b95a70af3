/*
 * Exam repository: no members of its own; every operation is the generic one from RepositoryBase.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface IExamRepository : IRepository<Exam>
    {
    }

    public class ExamRepository : RepositoryBase<Exam>, IExamRepository
    {
        public ExamRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
