using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IGradeService
    {
        IEnumerable<Grade> GetListGradeUserId(string userId);

        IEnumerable<Grade> GetAllByActive(bool active);

        IEnumerable<Grade> GetAllByScholastic(int scholasticId);

        Grade GetById(int id);

        Grade GetByNameAndScholasticGradeGroup(string name, int scholasticId, int gradeGroupId);

        Grade GetByScholasticAndGradeGroupNumber(int scholasticId, int gradeGroupId, int number, string prefix);

        Result Add(Grade grade);
    }

    public class GradeService : IGradeService
    {
        private readonly IGradeRepository _gradeRepository;
        private readonly IUnitOfWork _unitOfWork;

        public GradeService(IGradeRepository gradeRepository, IUnitOfWork unitOfWork)
        {
            _gradeRepository = gradeRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<Grade> GetListGradeUserId(string userId)
        {
            return _gradeRepository.GetListGradeUserId(userId);
        }

        public IEnumerable<Grade> GetAllByActive(bool active)
        {
            return _gradeRepository.GetMulti(x => x.Active == active);
        }

        public IEnumerable<Grade> GetAllByScholastic(int scholasticId)
        {
            return _gradeRepository.GetMulti(x => x.Active && x.ScholasticId == scholasticId);
        }

        public Grade GetById(int id)
        {
            return _gradeRepository.GetSingleByCondition(x => x.ID == id, new[] { "GradeGroup" });
        }

        public Grade GetByNameAndScholasticGradeGroup(string name, int scholasticId, int gradeGroupId)
        {
            return _gradeRepository.GetSingleByCondition(x => x.Name == name && x.ScholasticId == scholasticId && x.GradeGroupId == gradeGroupId);
        }

        public Grade GetByScholasticAndGradeGroupNumber(int scholasticId, int gradeGroupId, int number, string prefix)
        {
            return _gradeRepository.GetSingleByCondition(x => x.ScholasticId == scholasticId && x.GradeGroupId == gradeGroupId && x.Number == number && x.Prefix == prefix);
        }

        public Result Add(Grade grade)
        {
            try
            {
                grade.Active = true;
                grade.CreateDate = DateTime.Now;
                _gradeRepository.Add(grade);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = grade.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }
    }
}
