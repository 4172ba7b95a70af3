using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IGradeService
    {
        IEnumerable<Grade> GetListGradeUserId(string userId);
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
    }
}
