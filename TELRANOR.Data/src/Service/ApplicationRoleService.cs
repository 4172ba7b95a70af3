/*
 * Manages roles and their group assignments. Add, Update and Delete commit immediately and wrap
 * the outcome in a Result, keyed through IDString because role ids are strings. Any exception
 * becomes a failed Result carrying its message. AddRolesToGroup only stages its changes and needs
 * a later Save to commit them. The lookups by name, description or id each return a single role
 * from GetSingleByCondition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IApplicationRoleService
    {
        IEnumerable<ApplicationRole> GetAll();

        ApplicationRole GetByName(string name);

        ApplicationRole GetByDescription(string description);

        ApplicationRole GetDetail(string id);

        Result Add(ApplicationRole applicationRole);

        Result Update(ApplicationRole applicationRole);

        Result Delete(string id);

        IEnumerable<ApplicationRole> GetListRoleByGroupId(int groupId);

        bool AddRolesToGroup(IEnumerable<ApplicationRoleGroup> roleGroups, int groupId);

        void Save();
    }

    public class ApplicationRoleService : IApplicationRoleService
    {
        private readonly IApplicationRoleRepository _applicationRoleRepository;
        private readonly IApplicationRoleGroupRepository _applicationRoleGroupRepository;
        private readonly IUnitOfWork _unitOfWork;

        public ApplicationRoleService(IApplicationRoleRepository applicationRoleRepository, IApplicationRoleGroupRepository applicationRoleGroupRepository, IUnitOfWork unitOfWork)
        {
            _applicationRoleRepository = applicationRoleRepository;
            _applicationRoleGroupRepository = applicationRoleGroupRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<ApplicationRole> GetAll()
        {
            return _applicationRoleRepository.GetAll();
        }

        public ApplicationRole GetByName(string name)
        {
            return _applicationRoleRepository.GetSingleByCondition(x => x.Name == name);
        }

        public ApplicationRole GetByDescription(string description)
        {
            return _applicationRoleRepository.GetSingleByCondition(x => x.Description == description);
        }

        public ApplicationRole GetDetail(string id)
        {
            // Also used by Delete to fetch the entity it removes.
            return _applicationRoleRepository.GetSingleByCondition(x => x.Id == id);
        }

        public Result Add(ApplicationRole applicationRole)
        {
            try
            {
                _applicationRoleRepository.Add(applicationRole);
                _unitOfWork.Commit();
                // IDString, not ID, carries the key, since role ids are strings.
                return new Result { Status = true, IDString = applicationRole.Id, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(ApplicationRole applicationRole)
        {
            try
            {
                _applicationRoleRepository.Update(applicationRole);
                _unitOfWork.Commit();
                return new Result { Status = true, IDString = applicationRole.Id, Notication = "Cập nhật thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Delete(string id)
        {
            try
            {
                // Passes the entity fetched by GetDetail rather than the key, so the lookup and
                // the removal happen in this one call before Commit.
                _applicationRoleRepository.Delete(GetDetail(id));
                _unitOfWork.Commit();
                // The Result echoes the id passed in.
                return new Result { Status = true, IDString = id, Notication = "Xóa thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public IEnumerable<ApplicationRole> GetListRoleByGroupId(int groupId)
        {
            // Materialized before return.
            return _applicationRoleRepository.GetListRoleByGroupId(groupId).ToList();
        }

        public bool AddRolesToGroup(IEnumerable<ApplicationRoleGroup> roleGroups, int groupId)
        {
            // Replace-all for one group. For example, groupId 3 with two rows marks every current
            // role link of group 3 for deletion and adds the two rows; nothing is saved until
            // Save.
            _applicationRoleGroupRepository.DeleteMulti(x => x.GroupId == groupId);
            foreach (var roleGroup in roleGroups)
            {
                // Rows are added exactly as given; their GroupId is not compared with groupId.
                _applicationRoleGroupRepository.Add(roleGroup);
            }
            // Always returns true. Failures surface as exceptions.
            return true;
        }

        public void Save()
        {
            // Commits whatever AddRolesToGroup staged, together with anything else pending in the
            // unit of work.
            _unitOfWork.Commit();
        }
    }
}
