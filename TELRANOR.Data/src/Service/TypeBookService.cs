/*
 * Read-only lookups of TypeBook records by id or exact name, with no unit of work because nothing
 * is written.
 */
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface ITypeBookService
    {
        TypeBook GetTypeBook(int id);

        TypeBook GetTypeBookByName(string name);
    }

    public class TypeBookService : ITypeBookService
    {
        private readonly ITypeBookRepository _typeBookRepository;

        public TypeBookService(ITypeBookRepository typeBookRepository)
        {
            _typeBookRepository = typeBookRepository;
        }

        public TypeBook GetTypeBook(int id)
        {
            return _typeBookRepository.GetSingleById(id);
        }

        public TypeBook GetTypeBookByName(string name)
        {
            // Exact match on Name; what comes back when several rows match is left to
            // GetSingleByCondition.
            return _typeBookRepository.GetSingleByCondition(x => x.Name == name);
        }
    }
}
