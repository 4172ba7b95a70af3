using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IApplicationGroupService
    {
        IEnumerable<ApplicationGroup> GetListGroupByUserId(string userId);
    }

    public class ApplicationGroupService : IApplicationGroupService
    {
        private readonly IApplicationGroupRepository _applicationGroupRepository;
        private readonly IUnitOfWork _unitOfWork;

        public ApplicationGroupService(IApplicationGroupRepository applicationGroupRepository, IUnitOfWork unitOfWork)
        {
            _applicationGroupRepository = applicationGroupRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<ApplicationGroup> GetListGroupByUserId(string userId)
        {
            return _applicationGroupRepository.GetListGroupByUserId(userId);
        }
    }
}
