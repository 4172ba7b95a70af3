/*
 * Reads and writes MenuGroup records through IMenuGroupRepository, committing each write on the
 * injected IUnitOfWork. Reads filter by the Active flag, by exact name or by id. Add, Update and
 * Delete each run one repository call followed by a commit inside a try block. They return a
 * Result with the id and a fixed message on success, or the exception message with Status false.
 */
using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IMenuGroupService
    {
        IEnumerable<MenuGroup> GetAllByActive(bool active);

        MenuGroup GetByName(string name);

        MenuGroup GetById(int id);

        Result Add(MenuGroup menuGroup);

        Result Update(MenuGroup menuGroup);

        Result Delete(int id);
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

        public IEnumerable<MenuGroup> GetAllByActive(bool active)
        {
            // The repository result is returned unsorted and unmaterialized.
            return _menuGroupRepository.GetMulti(x => x.Active == active);
        }

        public MenuGroup GetByName(string name)
        {
            // Exact name match, so it can be used to look for an existing group of the same name
            // before adding one.
            return _menuGroupRepository.GetSingleByCondition(x => x.Name == name);
        }

        public MenuGroup GetById(int id)
        {
            return _menuGroupRepository.GetSingleById(id);
        }

        public Result Add(MenuGroup menuGroup)
        {
            try
            {
                _menuGroupRepository.Add(menuGroup);
                // The add only becomes permanent with this commit; if the commit throws, the catch
                // reports it and no ID is returned.
                _unitOfWork.Commit();
                return new Result { Status = true, ID = menuGroup.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(MenuGroup menuGroup)
        {
            try
            {
                _menuGroupRepository.Update(menuGroup);
                _unitOfWork.Commit();
                // The ID comes from the entity that was passed in, since Update assigns none.
                return new Result { Status = true, ID = menuGroup.ID, Notication = "Cập nhật thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Delete(int id)
        {
            try
            {
                // Deletion is by key only; an exception from the repository or the commit is
                // returned as Status false.
                _menuGroupRepository.Delete(id);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = id, Notication = "Xóa thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }
    }
}
