using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IGradeService
    {
        IEnumerable<Grade> GetListGradeUserId(string userId);

        IEnumerable<Grade> GetAllByGradeGroups(List<int> gradeGroups);

        bool AddGradesToUser(IEnumerable<UserGrade> userGrades, string userId);

        bool ClearGradesToUser(string userId);
    }

    public class GradeService : IGradeService
    {
        private readonly IGradeRepository _gradeRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IUserGradeRepository _userGradeRepository;

        public GradeService(IGradeRepository gradeRepository, IUnitOfWork unitOfWork, IUserGradeRepository userGradeRepository)
        {
            _gradeRepository = gradeRepository;
            _unitOfWork = unitOfWork;
            _userGradeRepository = userGradeRepository;
        }

        public IEnumerable<Grade> GetListGradeUserId(string userId)
        {
            return _gradeRepository.GetListGradeUserId(userId);
        }

        public IEnumerable<Grade> GetAllByGradeGroups(List<int> gradeGroups)
        {
            return _gradeRepository.GetMulti(x => x.Active && gradeGroups.Contains(x.GradeGroupId));
        }

        public bool AddGradesToUser(IEnumerable<UserGrade> userGrades, string userId)
        {
            try
            {
                _userGradeRepository.DeleteMulti(x => x.UserId == userId);
                foreach (var item in userGrades)
                {
                    _userGradeRepository.Add(item);
                }
                _unitOfWork.Commit();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool ClearGradesToUser(string userId)
        {
            try
            {
                _userGradeRepository.DeleteMulti(x => x.UserId == userId);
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
