/*
 * Question essay repository: the interface and class add nothing to the generic operations
 * inherited from IRepository and RepositoryBase.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface IQuestionEssayRepository : IRepository<QuestionEssay>
    {
    }

    public class QuestionEssayRepository : RepositoryBase<QuestionEssay>, IQuestionEssayRepository
    {
        public QuestionEssayRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
