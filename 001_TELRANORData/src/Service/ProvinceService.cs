using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IProvinceService
    {
        IEnumerable<Province> GetAllByActive(bool active);

        Province GetByContainName(string name);
    }

    public class ProvinceService : IProvinceService
    {
        private readonly IProvinceRepository _provinceRepository;
        private readonly IUnitOfWork _unitOfWork;

        public ProvinceService(IProvinceRepository provinceRepository, IUnitOfWork unitOfWork)
        {
            _provinceRepository = provinceRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<Province> GetAllByActive(bool active)
        {
            return _provinceRepository.GetMulti(x => x.Active == active);
        }

        public Province GetByContainName(string name)
        {
            return _provinceRepository.GetSingleByCondition(x => x.Active && x.Name.Contains(name));
        }
    }
}
