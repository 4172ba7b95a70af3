using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface ICourseService
    {
        IEnumerable<Course> GetListCourseByUserId(string userId);
    }

    public class CourseService : ICourseService
    {
        private readonly ICourseRepository _courseRepository;
        private readonly IUnitOfWork _unitOfWork;

        public CourseService(ICourseRepository courseRepository, IUnitOfWork unitOfWork)
        {
            _courseRepository = courseRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<Course> GetListCourseByUserId(string userId)
        {
            return _courseRepository.GetListCourseByUserId(userId);
        }
    }
}
