/*
 * Implements IRepository for any entity class over the context obtained from IDbFactory. The
 * constructor fetches the context once and caches that entity's DbSet. The write methods only
 * stage changes in the context's change tracker, and nothing reaches the database until
 * SaveChanges runs, as in UnitOfWork.Commit. Read methods go through the private Query helper,
 * which adds includes and returns deferred queries.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace TELRANOR.Data.Infrastructure
{
    public abstract class RepositoryBase<T> : IRepository<T> where T : class
    {
        #region Properties

        private GDDbContext dataContext;
        private readonly IDbSet<T> dbSet;

        protected IDbFactory DbFactory
        {
            get;
            private set;
        }

        protected GDDbContext DbContext
        {
            get { return dataContext ?? (dataContext = DbFactory.Init()); }
        }

        #endregion

        protected RepositoryBase(IDbFactory dbFactory)
        {
            DbFactory = dbFactory;
            // Reading DbContext runs Init once and caches the result, so dataContext is already
            // set when Update uses the field directly.
            dbSet = DbContext.Set<T>();
        }

        #region Implementation

        public virtual T Add(T entity)
        {
            return dbSet.Add(entity);
        }

        public virtual void Update(T entity)
        {
            dbSet.Attach(entity);
            // Modified marks every column, so SaveChanges writes all properties of the passed
            // object, including ones left at their defaults.
            dataContext.Entry(entity).State = EntityState.Modified;
        }

        public virtual T Delete(T entity)
        {
            return dbSet.Remove(entity);
        }

        public virtual T Delete(int id)
        {
            var entity = dbSet.Find(id);
            return dbSet.Remove(entity);
        }

        public virtual void DeleteMulti(Expression<Func<T, bool>> where)
        {
            // Matching rows are loaded first and each is then marked Deleted; the deletes run per
            // row at save time.
            IEnumerable<T> objects = dbSet.Where<T>(where).AsEnumerable();
            foreach (T obj in objects)
                dbSet.Remove(obj);
        }

        public virtual T GetSingleById(int id)
        {
            return dbSet.Find(id);
        }

        public T GetSingleByCondition(Expression<Func<T, bool>> expression, string[] includes = null)
        {
            return Query(includes).FirstOrDefault(expression);
        }

        public virtual IEnumerable<T> GetAll(string[] includes = null)
        {
            // The query is returned unexecuted, so SQL runs only when the caller enumerates it,
            // and the context must still be alive then.
            return Query(includes);
        }

        public virtual IEnumerable<T> GetMulti(Expression<Func<T, bool>> predicate, string[] includes = null)
        {
            return Query(includes).Where<T>(predicate);
        }

        public bool CheckContains(Expression<Func<T, bool>> predicate)
        {
            return dbSet.Count<T>(predicate) > 0;
        }

        private IQueryable<T> Query(string[] includes)
        {
            IQueryable<T> query = dbSet;
            // Lazy loading is off, so navigations stay null unless named here, e.g. new[] {
            // "Question" } when reading Answer.
            if (includes != null)
                foreach (var include in includes)
                    query = query.Include(include);
            return query;
        }

        #endregion
    }
}
