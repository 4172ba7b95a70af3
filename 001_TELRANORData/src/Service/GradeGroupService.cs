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

        GradeGroup GetById(int id);

        GradeGroup GetByNumberAndSchool(int number, int schoolId);

        Result Add(GradeGroup gradeGroup);
    }

    public class GradeGroupService : IGradeGroupService
    {
        private readonly IGradeGroupRepository _gradeGroupRepository;
        private readonly IUnitOfWork _unitOfWork;

        public GradeGroupService(IGradeGroupRepository gradeGroupRepository, IUnitOfWork unitOfWork)
        {
            _gradeGroupRepository = gradeGroupRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<GradeGroup> GetListGradeGroupUserId(string userId)
        {
            return _gradeGroupRepository.GetListGradeGroupUserId(userId);
        }

        public IEnumerable<GradeGroup> GetAllByActive(bool active)
        {
            return _gradeGroupRepository.GetMulti(x => x.Active == active);
        }

        public GradeGroup GetById(int id)
        {
            return _gradeGroupRepository.GetSingleByCondition(x => x.ID == id, new[] { "School" });
        }

        public GradeGroup GetByNumberAndSchool(int number, int schoolId)
        {
            return _gradeGroupRepository.GetSingleByCondition(x => x.Number == number && x.SchoolId == schoolId);
        }

        public Result Add(GradeGroup gradeGroup)
        {
            try
            {
                gradeGroup.Active = true;
                gradeGroup.CreateDate = DateTime.Now;
                _gradeGroupRepository.Add(gradeGroup);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = gradeGroup.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }
    }
}
