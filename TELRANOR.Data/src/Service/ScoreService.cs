/*
 * Reads and writes score rows keyed by scholastic, grade, course, student and type, using the
 * score repository and, for one lookup, the student repository. Each write changes rows through a
 * repository, then calls Commit on the shared unit of work inside one try block. An exception from
 * either step therefore becomes a failed Result, or false for the delete, instead of propagating.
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
    public interface IScoreService
    {
        Score GetById(int id);

        IEnumerable<Score> GetAllByScholasticAndGradeCourseType(int scholastic, int grade, int course, int type);

        Score GetByScholasticAndGradeCourseStudentType(int scholastic, int grade, int course, int student, int type);

        IEnumerable<Student> GetExistByListStudent(List<int> studentIds, int scholastic, int grade, int course, int type);

        Result UpdateInformationStudent(int studentId, string code, string fullName, DateTime birthDay, string user);

        bool DeleteAllByScholasticAndGradeStudent(int scholastic, int grade, int studentId);

        Result Add(Score score);

        Result Update(Score score);
    }

    public class ScoreService : IScoreService
    {
        private readonly IScoreRepository _scoreRepository;
        private readonly IStudentRepository _studentRepository;
        private readonly IUnitOfWork _unitOfWork;

        public ScoreService(IScoreRepository scoreRepository, IStudentRepository studentRepository, IUnitOfWork unitOfWork)
        {
            _scoreRepository = scoreRepository;
            _studentRepository = studentRepository;
            _unitOfWork = unitOfWork;
        }

        public Score GetById(int id)
        {
            return _scoreRepository.GetSingleById(id);
        }

        public IEnumerable<Score> GetAllByScholasticAndGradeCourseType(int scholastic, int grade, int course, int type)
        {
            // Only Active rows are returned, and the string array names the Course and Grade
            // relations that are handed to GetMulti along with the filter.
            return _scoreRepository.GetMulti(x => x.ScholasticId == scholastic && x.GradeId == grade && x.CourseId == course && x.Type == type && x.Active,
                new[] { "Course", "Grade" }).ToList();
        }

        public Score GetByScholasticAndGradeCourseStudentType(int scholastic, int grade, int course, int student, int type)
        {
            // There is no Active filter here, unlike the list query above, so an inactive row can
            // be returned.
            return _scoreRepository.GetSingleByCondition(x => x.ScholasticId == scholastic && x.GradeId == grade && x.CourseId == course && x.StudentId == student && x.Type == type);
        }

        /// <summary>Những học sinh trong danh sách đã có dòng điểm.</summary>
        public IEnumerable<Student> GetExistByListStudent(List<int> studentIds, int scholastic, int grade, int course, int type)
        {
            // Student ids are read from the matching score rows first, then the students with
            // those ids. An empty id list gives an empty result, a student with several rows
            // appears once, and Active is not checked.
            var ids = _scoreRepository.GetMulti(x => studentIds.Contains(x.StudentId) && x.ScholasticId == scholastic && x.GradeId == grade && x.CourseId == course && x.Type == type)
                .Select(x => x.StudentId).ToList();
            return _studentRepository.GetMulti(x => ids.Contains(x.ID)).ToList();
        }

        public Result UpdateInformationStudent(int studentId, string code, string fullName, DateTime birthDay, string user)
        {
            try
            {
                // Every score row of the student is changed in place, across all scholastic,
                // grade, course and type values, with no repository Update call. With no rows,
                // Commit still runs and success is returned with the student id.
                foreach (var score in _scoreRepository.GetMulti(x => x.StudentId == studentId).ToList())
                {
                    score.Code = code;
                    score.FullName = fullName;
                    score.BirthDay = birthDay;
                    score.UpdateBy = user;
                    score.UpdateDate = DateTime.Now;
                }
                _unitOfWork.Commit();
                return new Result { Status = true, ID = studentId, Notication = "Cập nhật thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public bool DeleteAllByScholasticAndGradeStudent(int scholastic, int grade, int studentId)
        {
            try
            {
                // Removes the student's rows for every course and type of that scholastic and
                // grade. The exception is dropped, so callers only see false.
                _scoreRepository.DeleteMulti(x => x.ScholasticId == scholastic && x.GradeId == grade && x.StudentId == studentId);
                _unitOfWork.Commit();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public Result Add(Score score)
        {
            try
            {
                // Active and CreateDate are always overwritten. ID is read after Commit, so the
                // Result holds the entity's value once the commit has run.
                score.Active = true;
                score.CreateDate = DateTime.Now;
                _scoreRepository.Add(score);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = score.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(Score score)
        {
            try
            {
                // The entity goes to Update exactly as given; unlike Add, nothing is stamped on
                // it.
                _scoreRepository.Update(score);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = score.ID, Notication = "Cập nhật thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }
    }
}
