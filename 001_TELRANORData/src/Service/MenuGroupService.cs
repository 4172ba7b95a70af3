using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;

namespace TELRANOR.Service
{
    public interface IMenuGroupService
    {
    }

    public class MenuGroupService : IMenuGroupService
    {
        private readonly IMenuGroupRepository _menuGroupRepository;
        private readonly IUnitOfWork _unitOfWork;

        public MenuGroupService(IMenuGroupRepository menuGroupRepository, IUnitOfWork unitOfWork)
        {
            _menuGroupRepository = menuGroupRepository;
            _unitOfWork = unitOfWork;
        }
    }
}
