/*
 * Test repository: the interface and class add nothing to the generic RepositoryBase operations.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface ITestRepository : IRepository<Test>
    {
    }

    public class TestRepository : RepositoryBase<Test>, ITestRepository
    {
        public TestRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
