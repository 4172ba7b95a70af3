/*
 * Generic create, delete and query contract over one entity class. Filters are expression trees,
 * so EF can turn them into SQL. Includes name navigation properties to load eagerly.
 * RepositoryBase implements it.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace TELRANOR.Data.Infrastructure
{
    public interface IRepository<T> where T : class
    {
        T Add(T entity);

        void Update(T entity);

        T Delete(T entity);

        T Delete(int id);

        void DeleteMulti(Expression<Func<T, bool>> where);

        T GetSingleById(int id);

        T GetSingleByCondition(Expression<Func<T, bool>> expression, string[] includes = null);

        IEnumerable<T> GetAll(string[] includes = null);

        IEnumerable<T> GetMulti(Expression<Func<T, bool>> predicate, string[] includes = null);

        bool CheckContains(Expression<Func<T, bool>> predicate);
    }
}
