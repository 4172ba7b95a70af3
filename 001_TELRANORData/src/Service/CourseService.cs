using System.Collections.Generic;
using System.Linq;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface ICourseService
    {
        IEnumerable<Course> GetListCourseByUserId(string userId);

        IEnumerable<Course> GetAllByActive(bool active);

        IEnumerable<Course> GetAllByListID(List<int> ids);

        Course GetById(int id);

        IEnumerable<Course> GetAll();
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
            return _courseRepository.GetMulti(x => x.Active == active).ToList();
        }

        public IEnumerable<Course> GetAllByListID(List<int> ids)
        {
            return _courseRepository.GetMulti(x => ids.Contains(x.ID)).ToList();
        }

        public Course GetById(int id)
        {
            return _courseRepository.GetSingleById(id);
        }

        public IEnumerable<Course> GetAll()
        {
            return _courseRepository.GetAll().ToList();
        }
    }
}
