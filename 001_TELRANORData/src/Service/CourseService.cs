using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface ICourseService
    {
        IEnumerable<Course> GetListCourseByUserId(string userId);

        IEnumerable<Course> GetAllByActive(bool active);

        Course GetByNameAndGradeGroup(string name, int gradeGroupId);

        Course GetById(int id);

        Result Add(Course course);

        Result Update(Course course);

        Result Delete(int id);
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

        public Course GetByNameAndGradeGroup(string name, int gradeGroupId)
        {
            return _courseRepository.GetSingleByCondition(x => x.Name == name && x.GradeGroupId == gradeGroupId);
        }

        public Course GetById(int id)
        {
            return _courseRepository.GetSingleById(id);
        }

        public Result Add(Course course)
        {
            try
            {
                _courseRepository.Add(course);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = course.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(Course course)
        {
            try
            {
                _courseRepository.Update(course);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = course.ID, Notication = "Cập nhật thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Delete(int id)
        {
            try
            {
                _courseRepository.Delete(id);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = id, Notication = "Xóa thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }
    }
}
