/*
 * Manages class grades, each tied to a grade group and a ScholasticId, and the links between users
 * and grades. Reads filter the grade repository by group, ScholasticId, name, number or prefix.
 * Writes change rows through the repositories, call Commit once on the shared unit of work, and
 * report through a Result or a bool, turning any exception into a failure value.
 * UpdateNumberForGrade renumbers a set of grades and rebuilds their names, and AddGradesToUser
 * replaces a user's grade links as a whole.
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
    public interface IGradeService
    {
        IEnumerable<Grade> GetListGradeUserId(string userId);

        IEnumerable<Grade> GetAllByActive(bool active);

        IEnumerable<Grade> GetAllByGradeGroup(int gradeGroupId, bool active);

        Grade GetByNameAndScholasticGradeGroup(string name, int scholasticId, int gradeGroupId);

        Grade GetById(int id);

        bool UpdateNumberForGrade(IEnumerable<Grade> grades, int number);

        Result Add(Grade grade);

        Result Update(Grade grade);

        Result Delete(int id);

        IEnumerable<Grade> GetAllByGradeGroups(List<int> gradeGroups);

        bool AddGradesToUser(IEnumerable<UserGrade> userGrades, string userId);

        bool ClearGradesToUser(string userId);

        IEnumerable<Grade> GetAllByScholastic(int scholasticId);

        Grade GetByScholasticAndGradeGroupNumber(int scholasticId, int gradeGroupId, int number, string prefix);
    }

    public class GradeService : IGradeService
    {
        private readonly IGradeRepository _gradeRepository;
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Holds the user-to-grade link rows used by AddGradesToUser and ClearGradesToUser.
        /// </summary>
        private readonly IUserGradeRepository _userGradeRepository;

        public GradeService(IGradeRepository gradeRepository, IUnitOfWork unitOfWork, IUserGradeRepository userGradeRepository)
        {
            _gradeRepository = gradeRepository;
            _unitOfWork = unitOfWork;
            _userGradeRepository = userGradeRepository;
        }

        public IEnumerable<Grade> GetListGradeUserId(string userId)
        {
            return _gradeRepository.GetListGradeUserId(userId);
        }

        public IEnumerable<Grade> GetAllByActive(bool active)
        {
            return _gradeRepository.GetMulti(x => x.Active == active);
        }

        public IEnumerable<Grade> GetAllByGradeGroup(int gradeGroupId, bool active)
        {
            // Filters on group and Active flag only, not on ScholasticId, so the group's grades
            // under every ScholasticId are returned.
            return _gradeRepository.GetMulti(x => x.GradeGroupId == gradeGroupId && x.Active == active);
        }

        public Grade GetByNameAndScholasticGradeGroup(string name, int scholasticId, int gradeGroupId)
        {
            return _gradeRepository.GetSingleByCondition(x => x.Name == name && x.ScholasticId == scholasticId && x.GradeGroupId == gradeGroupId);
        }

        public Grade GetById(int id)
        {
            // Includes the GradeGroup navigation so the grade comes back with its group loaded.
            return _gradeRepository.GetSingleByCondition(x => x.ID == id, new[] { "GradeGroup" });
        }

        public bool UpdateNumberForGrade(IEnumerable<Grade> grades, int number)
        {
            try
            {
                // The grades are copied to a list so the sequence is fully enumerated before any
                // grade is changed. Each name is rebuilt from the new number and the grade's own
                // Prefix: number 10 with Prefix "A1" gives "Lớp 10A1", and a null Prefix gives
                // "Lớp 10". All updates share one Commit, and any exception returns false.
                foreach (var grade in grades.ToList())
                {
                    grade.Number = number;
                    grade.Name = "Lớp " + number + grade.Prefix;
                    _gradeRepository.Update(grade);
                }
                _unitOfWork.Commit();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public Result Add(Grade grade)
        {
            try
            {
                grade.Active = true;
                // Keeps a caller-supplied CreateDate and falls back to the clock only when it is
                // null; Active is always forced to true.
                grade.CreateDate = grade.CreateDate ?? DateTime.Now;
                _gradeRepository.Add(grade);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = grade.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(Grade grade)
        {
            try
            {
                _gradeRepository.Update(grade);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = grade.ID, Notication = "Cập nhật thành công" };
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
                _gradeRepository.Delete(id);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = id, Notication = "Xóa thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public IEnumerable<Grade> GetAllByGradeGroups(List<int> gradeGroups)
        {
            // Returns only active grades whose GradeGroupId is in the list, so an empty list
            // yields no grades.
            return _gradeRepository.GetMulti(x => x.Active && gradeGroups.Contains(x.GradeGroupId));
        }

        public bool AddGradesToUser(IEnumerable<UserGrade> userGrades, string userId)
        {
            try
            {
                // Deletes the user's existing grade links before adding the new ones, all under
                // one Commit, so this replaces rather than appends. An empty collection clears the
                // user's grades, and each item's UserId is not compared with userId.
                _userGradeRepository.DeleteMulti(x => x.UserId == userId);
                foreach (var item in userGrades)
                {
                    _userGradeRepository.Add(item);
                }
                _unitOfWork.Commit();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool ClearGradesToUser(string userId)
        {
            try
            {
                _userGradeRepository.DeleteMulti(x => x.UserId == userId);
                _unitOfWork.Commit();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public IEnumerable<Grade> GetAllByScholastic(int scholasticId)
        {
            // Returns active grades only, across every grade group under that ScholasticId.
            return _gradeRepository.GetMulti(x => x.Active && x.ScholasticId == scholasticId);
        }

        public Grade GetByScholasticAndGradeGroupNumber(int scholasticId, int gradeGroupId, int number, string prefix)
        {
            // All four values must match, Prefix included. For example, grades with number 10 and
            // prefixes "A1" and "A2" in the same group and ScholasticId are told apart by this
            // lookup.
            return _gradeRepository.GetSingleByCondition(x => x.ScholasticId == scholasticId && x.GradeGroupId == gradeGroupId && x.Number == number && x.Prefix == prefix);
        }
    }
}
