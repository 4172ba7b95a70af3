using System.Collections.Generic;
using System.Linq;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface ITypeQuestionService
    {
        IEnumerable<TypeQuestion> GetAllByActive(bool active);

        TypeQuestion GetById(int id);

        IEnumerable<TypeQuestion> GetAllByChoiceAndActive(bool choice, bool active);
    }

    public class TypeQuestionService : ITypeQuestionService
    {
        private readonly ITypeQuestionRepository _typeQuestionRepository;
        private readonly IUnitOfWork _unitOfWork;

        public TypeQuestionService(ITypeQuestionRepository typeQuestionRepository, IUnitOfWork unitOfWork)
        {
            _typeQuestionRepository = typeQuestionRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<TypeQuestion> GetAllByActive(bool active)
        {
            return _typeQuestionRepository.GetMulti(x => x.Active == active).OrderBy(x => x.DisplayOrder).ToList();
        }

        public TypeQuestion GetById(int id)
        {
            return _typeQuestionRepository.GetSingleById(id);
        }

        public IEnumerable<TypeQuestion> GetAllByChoiceAndActive(bool choice, bool active)
        {
            return _typeQuestionRepository.GetMulti(x => x.Choice == choice && x.Active == active).ToList();
        }
    }
}
