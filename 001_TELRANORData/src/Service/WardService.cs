using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IWardService
    {
        IEnumerable<Ward> GetAllByActive(bool active);

        IEnumerable<Ward> GetAllByDistrict(int districtId);

        Ward GetByContainName(string name, int districtId);
    }

    public class WardService : IWardService
    {
        private readonly IWardRepository _wardRepository;
        private readonly IUnitOfWork _unitOfWork;

        public WardService(IWardRepository wardRepository, IUnitOfWork unitOfWork)
        {
            _wardRepository = wardRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<Ward> GetAllByActive(bool active)
        {
            return _wardRepository.GetMulti(x => x.Active == active);
        }

        public IEnumerable<Ward> GetAllByDistrict(int districtId)
        {
            return _wardRepository.GetMulti(x => x.Active && x.DistrictId == districtId);
        }

        public Ward GetByContainName(string name, int districtId)
        {
            return _wardRepository.GetSingleByCondition(x => x.Active && x.DistrictId == districtId && x.Name.Contains(name));
        }
    }
}
