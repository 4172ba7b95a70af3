/*
 * Test question repository: no members of its own; all operations are the generic ones from
 * IRepository and RepositoryBase.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface ITestQuestionRepository : IRepository<TestQuestion>
    {
    }

    public class TestQuestionRepository : RepositoryBase<TestQuestion>, ITestQuestionRepository
    {
        public TestQuestionRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
