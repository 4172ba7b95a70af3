/*
 * Exam test repository: the interface and class add nothing to the generic IRepository and
 * RepositoryBase operations.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface IExamTestRepository : IRepository<ExamTest>
    {
    }

    public class ExamTestRepository : RepositoryBase<ExamTest>, IExamTestRepository
    {
        public ExamTestRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
