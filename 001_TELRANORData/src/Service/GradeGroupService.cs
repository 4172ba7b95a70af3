using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IGradeGroupService
    {
        IEnumerable<GradeGroup> GetListGradeGroupUserId(string userId);

        IEnumerable<GradeGroup> GetAllByActive(bool active);

        bool AddGradeGroupsToUser(IEnumerable<UserGradeGroup> userGradeGroups, string userId);

        bool ClearGradeGroupsToUser(string userId);
    }

    public class GradeGroupService : IGradeGroupService
    {
        private readonly IGradeGroupRepository _gradeGroupRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IUserGradeGroupRepository _userGradeGroupRepository;

        public GradeGroupService(IGradeGroupRepository gradeGroupRepository, IUnitOfWork unitOfWork, IUserGradeGroupRepository userGradeGroupRepository)
        {
            _gradeGroupRepository = gradeGroupRepository;
            _unitOfWork = unitOfWork;
            _userGradeGroupRepository = userGradeGroupRepository;
        }

        public IEnumerable<GradeGroup> GetListGradeGroupUserId(string userId)
        {
            return _gradeGroupRepository.GetListGradeGroupUserId(userId);
        }

        public IEnumerable<GradeGroup> GetAllByActive(bool active)
        {
            return _gradeGroupRepository.GetMulti(x => x.Active == active);
        }

        public bool AddGradeGroupsToUser(IEnumerable<UserGradeGroup> userGradeGroups, string userId)
        {
            try
            {
                _userGradeGroupRepository.DeleteMulti(x => x.UserId == userId);
                foreach (var item in userGradeGroups)
                {
                    _userGradeGroupRepository.Add(item);
                }
                _unitOfWork.Commit();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool ClearGradeGroupsToUser(string userId)
        {
            try
            {
                _userGradeGroupRepository.DeleteMulti(x => x.UserId == userId);
                _unitOfWork.Commit();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
