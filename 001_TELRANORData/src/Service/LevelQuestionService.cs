using System.Collections.Generic;
using System.Linq;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface ILevelQuestionService
    {
        IEnumerable<LevelQuestion> GetAllByActive(bool active);

        IEnumerable<LevelQuestion> GetAllByType(bool active, int typeId);

        LevelQuestion GetByNameAndType(string name, int typeId);
    }

    public class LevelQuestionService : ILevelQuestionService
    {
        private readonly ILevelQuestionRepository _levelQuestionRepository;
        private readonly IUnitOfWork _unitOfWork;

        public LevelQuestionService(ILevelQuestionRepository levelQuestionRepository, IUnitOfWork unitOfWork)
        {
            _levelQuestionRepository = levelQuestionRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<LevelQuestion> GetAllByActive(bool active)
        {
            return _levelQuestionRepository.GetMulti(x => x.Active == active).OrderBy(x => x.DisplayOrder).ToList();
        }

        public IEnumerable<LevelQuestion> GetAllByType(bool active, int typeId)
        {
            return _levelQuestionRepository.GetMulti(x => x.Active == active && x.TypeId == typeId).OrderBy(x => x.DisplayOrder).ToList();
        }

        public LevelQuestion GetByNameAndType(string name, int typeId)
        {
            return _levelQuestionRepository.GetSingleByCondition(x => x.Name == name && x.TypeId == typeId);
        }
    }
}
