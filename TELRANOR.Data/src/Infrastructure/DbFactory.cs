/*
 * Lazily creates one GDDbContext per factory and disposes it along with the factory.
 */
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Infrastructure
{
    public class DbFactory : Disposable, IDbFactory
    {
        GDDbContext dbContext;

        public GDDbContext Init()
        {
            // Repeated calls return the same context instance.
            return dbContext ?? (dbContext = new GDDbContext());
        }

        protected override void DisposeCore()
        {
            if (dbContext != null)
                dbContext.Dispose();
        }
    }
}
