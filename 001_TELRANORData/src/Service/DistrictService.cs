using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IDistrictService
    {
        IEnumerable<District> GetAllByActive(bool active);

        IEnumerable<District> GetByProvince(int provinceId);

        District GetByContainName(string name, int provinceId);
    }

    public class DistrictService : IDistrictService
    {
        private readonly IDistrictRepository _districtRepository;
        private readonly IUnitOfWork _unitOfWork;

        public DistrictService(IDistrictRepository districtRepository, IUnitOfWork unitOfWork)
        {
            _districtRepository = districtRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<District> GetAllByActive(bool active)
        {
            return _districtRepository.GetByActive(active);
        }

        public IEnumerable<District> GetByProvince(int provinceId)
        {
            return _districtRepository.GetMulti(x => x.Active && x.ProvinceId == provinceId);
        }

        public District GetByContainName(string name, int provinceId)
        {
            return _districtRepository.GetSingleByCondition(x => x.Active && x.ProvinceId == provinceId && x.Name.Contains(name));
        }
    }
}
