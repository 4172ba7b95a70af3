/*
 * Manages courses and the per-user course assignments kept in UserCourses. Add, Update, Delete,
 * AddCoursesToUser and ClearCoursesToUser each commit before returning. The first three report
 * through a Result that carries the int id or the exception message. The two assignment methods
 * return only true or false. Reads go to the course repository: some are materialized with ToList,
 * others return the repository result as it comes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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

        IEnumerable<Course> GetAllByGradeGroups(List<int> gradeGroups);

        bool AddCoursesToUser(IEnumerable<UserCourse> userCourses, string userId);

        bool ClearCoursesToUser(string userId);

        IEnumerable<Course> GetListCourseByGradeGroups(int gradeGroupId);

        IEnumerable<Course> GetAllByListID(List<int> ids);

        IEnumerable<Course> GetAll();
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
            // Passes the user lookup straight to the repository without materializing it.
            return _courseRepository.GetListCourseByUserId(userId);
        }

        public IEnumerable<Course> GetAllByActive(bool active)
        {
            // Matches the flag given, so passing false lists only inactive courses.
            return _courseRepository.GetMulti(x => x.Active == active);
        }

        public Course GetByNameAndGradeGroup(string name, int gradeGroupId)
        {
            // Name and grade group must both match exactly, so the same name can exist under
            // different grade groups.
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
                // ID is read after Commit, so any key assigned by the save is returned.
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
                // Removal is by int key, and the Result echoes that id.
                _courseRepository.Delete(id);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = id, Notication = "Xóa thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public IEnumerable<Course> GetAllByGradeGroups(List<int> gradeGroups)
        {
            // Returns only active courses. With gradeGroups [1, 2], the active courses of groups 1
            // and 2 come back; an empty list gives none.
            return _courseRepository.GetMulti(x => x.Active && gradeGroups.Contains(x.GradeGroupId));
        }

        public bool AddCoursesToUser(IEnumerable<UserCourse> userCourses, string userId)
        {
            try
            {
                // Existing assignments of userId are marked for deletion and the new rows are
                // added. A single Commit saves both, so the user ends with exactly the given
                // courses.
                _userCourseRepository.DeleteMulti(x => x.UserId == userId);
                foreach (var item in userCourses)
                {
                    // Rows are added exactly as given; their UserId is not compared with userId.
                    _userCourseRepository.Add(item);
                }
                _unitOfWork.Commit();
                return true;
            }
            catch (Exception)
            {
                // Any exception becomes false, and its message is not kept.
                return false;
            }
        }

        public bool ClearCoursesToUser(string userId)
        {
            try
            {
                // Same deletion as AddCoursesToUser but with no rows added, which leaves the user
                // with no courses.
                _userCourseRepository.DeleteMulti(x => x.UserId == userId);
                _unitOfWork.Commit();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public IEnumerable<Course> GetListCourseByGradeGroups(int gradeGroupId)
        {
            // Returns only the active courses of this one grade group.
            return _courseRepository.GetMulti(x => x.Active && x.GradeGroupId == gradeGroupId);
        }

        public IEnumerable<Course> GetAllByListID(List<int> ids)
        {
            // Unlike GetAllByGradeGroups, this includes inactive courses.
            return _courseRepository.GetMulti(x => ids.Contains(x.ID)).ToList();
        }

        public IEnumerable<Course> GetAll()
        {
            return _courseRepository.GetAll().ToList();
        }
    }
}
