/*
 * Manages permission groups and user membership over three repositories and a shared unit of work.
 * Add, Update, Delete and AddUserToGroups only stage changes. Nothing reaches the database until
 * Save calls Commit, so callers must call Save afterwards, and they can batch several changes into
 * one commit. Reads go straight to the repositories.
 */
using System.Collections.Generic;
using System.Linq;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IApplicationGroupService
    {
        IEnumerable<ApplicationGroup> GetListGroupByUserId(string userId);

        IEnumerable<ApplicationGroup> GetAll();

        ApplicationGroup GetByName(string name);

        ApplicationGroup Add(ApplicationGroup applicationGroup);

        void Save();

        ApplicationGroup GetDetail(int id);

        void Update(ApplicationGroup applicationGroup);

        ApplicationGroup Delete(int id);

        IEnumerable<ApplicationUser> GetListUserByGroupId(int groupId);

        bool AddUserToGroups(IEnumerable<ApplicationUserGroup> userGroups, string userId);
    }

    public class ApplicationGroupService : IApplicationGroupService
    {
        private readonly IApplicationGroupRepository _applicationGroupRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IApplicationUserGroupRepository _applicationUserGroupRepository;
        private readonly IApplicationUserRepository _applicationUserRepository;

        public ApplicationGroupService(IApplicationGroupRepository applicationGroupRepository, IUnitOfWork unitOfWork, IApplicationUserGroupRepository applicationUserGroupRepository, IApplicationUserRepository applicationUserRepository)
        {
            _applicationGroupRepository = applicationGroupRepository;
            _unitOfWork = unitOfWork;
            _applicationUserGroupRepository = applicationUserGroupRepository;
            _applicationUserRepository = applicationUserRepository;
        }

        public IEnumerable<ApplicationGroup> GetListGroupByUserId(string userId)
        {
            // Materialized with ToList before return, unlike GetAll, which hands back the
            // repository result as it comes.
            return _applicationGroupRepository.GetListGroupByUserId(userId).ToList();
        }

        public IEnumerable<ApplicationGroup> GetAll()
        {
            return _applicationGroupRepository.GetAll();
        }

        public ApplicationGroup GetByName(string name)
        {
            return _applicationGroupRepository.GetSingleByCondition(x => x.Name == name);
        }

        public ApplicationGroup Add(ApplicationGroup applicationGroup)
        {
            // Returns what the repository returns for the new group. The insert stays pending
            // until Save.
            return _applicationGroupRepository.Add(applicationGroup);
        }

        public void Save()
        {
            _unitOfWork.Commit();
        }

        public ApplicationGroup GetDetail(int id)
        {
            return _applicationGroupRepository.GetSingleById(id);
        }

        public void Update(ApplicationGroup applicationGroup)
        {
            _applicationGroupRepository.Update(applicationGroup);
        }

        public ApplicationGroup Delete(int id)
        {
            // Returns the repository's result for the removed group. The deletion stays pending
            // until Save.
            return _applicationGroupRepository.Delete(id);
        }

        public IEnumerable<ApplicationUser> GetListUserByGroupId(int groupId)
        {
            // Works in two steps: the member user ids are materialized first, then users whose Id
            // is in that list are fetched. A group with no members yields an empty list.
            var userIds = _applicationUserGroupRepository.GetMulti(x => x.GroupId == groupId).Select(x => x.UserId).ToList();
            return _applicationUserRepository.GetMulti(x => userIds.Contains(x.Id)).ToList();
        }

        public bool AddUserToGroups(IEnumerable<ApplicationUserGroup> userGroups, string userId)
        {
            // Replace-all: every existing membership of userId is marked for deletion before the
            // new rows are added. For example, a user passed with one group belongs to that group
            // only once Save runs.
            _applicationUserGroupRepository.DeleteMulti(x => x.UserId == userId);
            foreach (var userGroup in userGroups)
            {
                // Rows are added exactly as given; their UserId is not compared with userId.
                _applicationUserGroupRepository.Add(userGroup);
            }
            // Always returns true. A repository failure surfaces as an exception, never as false.
            return true;
        }
    }
}
