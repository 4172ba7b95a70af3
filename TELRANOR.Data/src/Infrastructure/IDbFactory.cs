/*
 * Supplies the GDDbContext that RepositoryBase and UnitOfWork each fetch once through Init.
 */
using System;

namespace TELRANOR.Data.Infrastructure
{
    public interface IDbFactory : IDisposable
    {
        GDDbContext Init();
    }
}
