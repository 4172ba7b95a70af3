/*
 * Type question repository: the interface and class add nothing to the generic operations from
 * IRepository and RepositoryBase.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface ITypeQuestionRepository : IRepository<TypeQuestion>
    {
    }

    public class TypeQuestionRepository : RepositoryBase<TypeQuestion>, ITypeQuestionRepository
    {
        public TypeQuestionRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }
    }
}
