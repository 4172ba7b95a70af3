/*
 * Commit saves the changes staged through repositories in one call; UnitOfWork implements it.
 */
namespace TELRANOR.Data.Infrastructure
{
    public interface IUnitOfWork
    {
        void Commit();
    }
}
