/*
 * Manages grade groups within schools and the links between users and grade groups. Grade group
 * reads go through the grade group repository, with lookups by name or by number scoped to one
 * school. User links are held as UserGradeGroup rows in a separate repository. Every write stages
 * its changes and then calls Commit once on the shared unit of work. Grade group writes report
 * through a Result, while user-link writes return a bool in which any exception becomes false with
 * no message. AddGradeGroupsToUser replaces a user's links as a whole rather than appending.
 */
using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IGradeGroupService
    {
        IEnumerable<GradeGroup> GetListGradeGroupUserId(string userId);

        IEnumerable<GradeGroup> GetAllByActive(bool active);

        GradeGroup GetByNameAndSchool(string name, int schoolId);

        GradeGroup GetByNumberAndSchool(int number, int schoolId);

        GradeGroup GetById(int id);

        Result Add(GradeGroup gradeGroup);

        Result Update(GradeGroup gradeGroup);

        Result Delete(int id);

        bool AddGradeGroupsToUser(IEnumerable<UserGradeGroup> userGradeGroups, string userId);

        bool ClearGradeGroupsToUser(string userId);
    }

    public class GradeGroupService : IGradeGroupService
    {
        private readonly IGradeGroupRepository _gradeGroupRepository;
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Holds the user-to-grade-group link rows used by AddGradeGroupsToUser and
        /// ClearGradeGroupsToUser.
        /// </summary>
        private readonly IUserGradeGroupRepository _userGradeGroupRepository;

        public GradeGroupService(IGradeGroupRepository gradeGroupRepository, IUnitOfWork unitOfWork, IUserGradeGroupRepository userGradeGroupRepository)
        {
            _gradeGroupRepository = gradeGroupRepository;
            _unitOfWork = unitOfWork;
            _userGradeGroupRepository = userGradeGroupRepository;
        }

        public IEnumerable<GradeGroup> GetListGradeGroupUserId(string userId)
        {
            // Delegates entirely to a repository method; no filtering happens here.
            return _gradeGroupRepository.GetListGradeGroupUserId(userId);
        }

        public IEnumerable<GradeGroup> GetAllByActive(bool active)
        {
            return _gradeGroupRepository.GetMulti(x => x.Active == active);
        }

        public GradeGroup GetByNameAndSchool(string name, int schoolId)
        {
            // Both Name and SchoolId must match, so equal names in different schools are looked up
            // separately.
            return _gradeGroupRepository.GetSingleByCondition(x => x.Name == name && x.SchoolId == schoolId);
        }

        public GradeGroup GetByNumberAndSchool(int number, int schoolId)
        {
            return _gradeGroupRepository.GetSingleByCondition(x => x.Number == number && x.SchoolId == schoolId);
        }

        public GradeGroup GetById(int id)
        {
            // Includes the School navigation so the group comes back with its school loaded;
            // GetByNameAndSchool and GetByNumberAndSchool do not.
            return _gradeGroupRepository.GetSingleByCondition(x => x.ID == id, new[] { "School" });
        }

        public Result Add(GradeGroup gradeGroup)
        {
            try
            {
                gradeGroup.Active = true;
                // A CreateDate already set by the caller is kept, and the clock is used only when
                // it is null. Active is always forced to true.
                gradeGroup.CreateDate = gradeGroup.CreateDate ?? DateTime.Now;
                _gradeGroupRepository.Add(gradeGroup);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = gradeGroup.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(GradeGroup gradeGroup)
        {
            try
            {
                _gradeGroupRepository.Update(gradeGroup);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = gradeGroup.ID, Notication = "Cập nhật thành công" };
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
                _gradeGroupRepository.Delete(id);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = id, Notication = "Xóa thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public bool AddGradeGroupsToUser(IEnumerable<UserGradeGroup> userGradeGroups, string userId)
        {
            try
            {
                // Existing links for userId are deleted first and the new ones added after, with
                // one Commit, so the result is a full replacement. An empty collection leaves the
                // user with no links, and the UserId inside each item is not checked against
                // userId.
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
                // Performs the same deletion as the first step of AddGradeGroupsToUser, committed
                // on its own.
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
