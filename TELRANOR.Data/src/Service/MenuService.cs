/*
 * Reads menus and maintains the links between menus and groups held as ApplicationGroupMenu rows.
 * Lookups by group first collect MenuId values from the link table, then load the matching Menu
 * rows. AddMenusToGroup replaces all links for a group but does not commit. Callers must call Save
 * afterwards on the same unit of work for the replacement to be stored.
 */
using System.Collections.Generic;
using System.Linq;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IMenuService
    {
        IEnumerable<Menu> GetListMenuByListGroupId(List<int> groupIds);

        IEnumerable<Menu> GetAllByActive(bool active);

        IEnumerable<Menu> GetListMenuByGroupId(int groupId);

        bool AddMenusToGroup(IEnumerable<ApplicationGroupMenu> groupMenus, int groupId);

        void Save();
    }

    public class MenuService : IMenuService
    {
        private readonly IMenuRepository _menuRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IApplicationGroupMenuRepository _applicationGroupMenuRepository;

        public MenuService(IMenuRepository menuRepository, IUnitOfWork unitOfWork, IApplicationGroupMenuRepository applicationGroupMenuRepository)
        {
            _menuRepository = menuRepository;
            _unitOfWork = unitOfWork;
            _applicationGroupMenuRepository = applicationGroupMenuRepository;
        }

        public IEnumerable<Menu> GetListMenuByListGroupId(List<int> groupIds)
        {
            return _menuRepository.GetListMenuByListGroupId(groupIds);
        }

        public IEnumerable<Menu> GetAllByActive(bool active)
        {
            return _menuRepository.GetMulti(x => x.Active == active);
        }

        public IEnumerable<Menu> GetListMenuByGroupId(int groupId)
        {
            // The menu ids are materialized into a list first so that the second query can test
            // membership with Contains; a menu linked twice still comes back once.
            var menuIds = _applicationGroupMenuRepository.GetMulti(x => x.GroupId == groupId).Select(x => x.MenuId).ToList();
            // If the group has no links the list is empty and no menu matches.
            return _menuRepository.GetMulti(x => menuIds.Contains(x.ID));
        }

        public bool AddMenusToGroup(IEnumerable<ApplicationGroupMenu> groupMenus, int groupId)
        {
            // All existing links for the group are removed before the new ones are added, so the
            // call replaces the set; an empty groupMenus leaves the group with no menus.
            _applicationGroupMenuRepository.DeleteMulti(x => x.GroupId == groupId);
            foreach (var groupMenu in groupMenus)
            {
                // Each row is added as given; the GroupId inside groupMenu is not checked against
                // groupId here.
                _applicationGroupMenuRepository.Add(groupMenu);
            }
            // Returns true on every path that does not throw; nothing has been stored until Save
            // is called.
            return true;
        }

        public void Save()
        {
            // Commits every pending change on the shared unit of work, including the deletes and
            // adds queued by AddMenusToGroup.
            _unitOfWork.Commit();
        }
    }
}
