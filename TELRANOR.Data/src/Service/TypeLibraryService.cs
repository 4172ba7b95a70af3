/*
 * Returns every TypeLibrary record straight from the repository, with no filter, ordering or write
 * path.
 */
using System.Collections.Generic;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface ITypeLibraryService
    {
        IEnumerable<TypeLibrary> GetAllTypeLibrary();
    }

    public class TypeLibraryService : ITypeLibraryService
    {
        private readonly ITypeLibraryRepository _typeLibraryRepository;

        public TypeLibraryService(ITypeLibraryRepository typeLibraryRepository)
        {
            _typeLibraryRepository = typeLibraryRepository;
        }

        public IEnumerable<TypeLibrary> GetAllTypeLibrary()
        {
            // The repository's result is returned as is, without ToList, so any deferred query
            // runs only when the caller enumerates it.
            return _typeLibraryRepository.GetAll();
        }
    }
}
