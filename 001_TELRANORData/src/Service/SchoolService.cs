using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface ISchoolService
    {
        School GetByCourse(int courseId);
    }

    public class SchoolService : ISchoolService
    {
        private readonly ISchoolRepository _schoolRepository;
        private readonly ICourseRepository _courseRepository;
        private readonly IGradeGroupRepository _gradeGroupRepository;
        private readonly IUnitOfWork _unitOfWork;

        public SchoolService(ISchoolRepository schoolRepository, ICourseRepository courseRepository, IGradeGroupRepository gradeGroupRepository, IUnitOfWork unitOfWork)
        {
            _schoolRepository = schoolRepository;
            _courseRepository = courseRepository;
            _gradeGroupRepository = gradeGroupRepository;
            _unitOfWork = unitOfWork;
        }

        // môn học -> khối -> trường
        public School GetByCourse(int courseId)
        {
            var course = _courseRepository.GetSingleById(courseId);
            var gradeGroup = course == null ? null : _gradeGroupRepository.GetSingleById(course.GradeGroupId);
            return gradeGroup == null ? null : _schoolRepository.GetSingleById(gradeGroup.SchoolId);
        }
    }
}
