using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface ICourseService
    {
        IEnumerable<Course> GetListCourseByUserId(string userId);

        IEnumerable<Course> GetAllByGradeGroups(List<int> gradeGroups);

        bool AddCoursesToUser(IEnumerable<UserCourse> userCourses, string userId);

        bool ClearCoursesToUser(string userId);
    }

    public class CourseService : ICourseService
    {
        private readonly ICourseRepository _courseRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IUserCourseRepository _userCourseRepository;

        public CourseService(ICourseRepository courseRepository, IUnitOfWork unitOfWork, IUserCourseRepository userCourseRepository)
        {
            _courseRepository = courseRepository;
            _unitOfWork = unitOfWork;
            _userCourseRepository = userCourseRepository;
        }

        public IEnumerable<Course> GetListCourseByUserId(string userId)
        {
            return _courseRepository.GetListCourseByUserId(userId);
        }

        public IEnumerable<Course> GetAllByGradeGroups(List<int> gradeGroups)
        {
            return _courseRepository.GetMulti(x => x.Active && gradeGroups.Contains(x.GradeGroupId));
        }

        public bool AddCoursesToUser(IEnumerable<UserCourse> userCourses, string userId)
        {
            try
            {
                _userCourseRepository.DeleteMulti(x => x.UserId == userId);
                foreach (var item in userCourses)
                {
                    _userCourseRepository.Add(item);
                }
                _unitOfWork.Commit();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool ClearCoursesToUser(string userId)
        {
            try
            {
                _userCourseRepository.DeleteMulti(x => x.UserId == userId);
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
