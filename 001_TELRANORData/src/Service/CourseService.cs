using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface ICourseService
    {
        IEnumerable<Course> GetListCourseByUserId(string userId);

        IEnumerable<Course> GetAllByActive(bool active);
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

        public IEnumerable<Course> GetAllByActive(bool active)
        {
            return _courseRepository.GetMulti(x => x.Active == active);
        }
    }
}
