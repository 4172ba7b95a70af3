using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface ILevelService
    {
        IEnumerable<Level> GetAllByActive(bool active);
    }

    public class LevelService : ILevelService
    {
        private readonly ILevelRepository _levelRepository;
        private readonly IUnitOfWork _unitOfWork;

        public LevelService(ILevelRepository levelRepository, IUnitOfWork unitOfWork)
        {
            _levelRepository = levelRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<Level> GetAllByActive(bool active)
        {
            return _levelRepository.GetMulti(x => x.Active == active);
        }
    }
}
