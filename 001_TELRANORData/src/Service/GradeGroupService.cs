using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IGradeGroupService
    {
        IEnumerable<GradeGroup> GetListGradeGroupUserId(string userId);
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
    }
}
