using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IMenuService
    {
        IEnumerable<Menu> GetListMenuByListGroupId(List<int> groupIds);
    }

    public class MenuService : IMenuService
    {
        private readonly IMenuRepository _menuRepository;
        private readonly IUnitOfWork _unitOfWork;

        public MenuService(IMenuRepository menuRepository, IUnitOfWork unitOfWork)
        {
            _menuRepository = menuRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<Menu> GetListMenuByListGroupId(List<int> groupIds)
        {
            return _menuRepository.GetListMenuByListGroupId(groupIds);
        }
    }
}
