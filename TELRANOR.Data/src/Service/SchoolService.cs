/*
 * Provides read-only access to schools: listing them by the Active flag and finding the school
 * that owns a course. GetByCourse walks the chain from course to grade group to school, with one
 * lookup by id per step. It returns null as soon as any link is missing. The interface offers no
 * write operations.
 */
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface ISchoolService
    {
        IEnumerable<School> GetAllByActive(bool active);

        School GetByCourse(int courseId);
    }

    public class SchoolService : ISchoolService
    {
        private readonly ISchoolRepository _schoolRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICourseRepository _courseRepository;
        private readonly IGradeGroupRepository _gradeGroupRepository;

        public SchoolService(ISchoolRepository schoolRepository, IUnitOfWork unitOfWork, ICourseRepository courseRepository, IGradeGroupRepository gradeGroupRepository)
        {
            _schoolRepository = schoolRepository;
            _unitOfWork = unitOfWork;
            _courseRepository = courseRepository;
            _gradeGroupRepository = gradeGroupRepository;
        }

        public IEnumerable<School> GetAllByActive(bool active)
        {
            // Returned unsorted and unmaterialized, as the repository gives it.
            return _schoolRepository.GetMulti(x => x.Active == active);
        }

        public School GetByCourse(int courseId)
        {
            // Step one of the chain: load the course to reach its GradeGroupId.
            var course = _courseRepository.GetSingleById(courseId);
            // Skipped when the course was not found, so an unknown courseId gives null instead of
            // an exception.
            var gradeGroup = course == null ? null : _gradeGroupRepository.GetSingleById(course.GradeGroupId);
            // A grade group that was not found also gives null; otherwise the school is looked up
            // by the group's SchoolId.
            return gradeGroup == null ? null : _schoolRepository.GetSingleById(gradeGroup.SchoolId);
        }
    }
}
