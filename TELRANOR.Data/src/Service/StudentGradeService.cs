using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IStudentGradeService
    {
        IEnumerable<StudentGrade> GetAllByScholasticAndGrade(int grade);

        StudentGrade GetById(int id);

        StudentGrade GetByStudentAndGrade(int studentId, int gradeId);

        StudentGrade GetByStudentAndScholastic(int studentId, int scholasticId);

        IEnumerable<StudentGrade> GetAllByStudent(int studentId);

        IEnumerable<StudentGrade> GetByGrade(int gradeId, bool active);

        IEnumerable<Student> GetStudentByGrade(int gradeId, bool active);

        IEnumerable<Student> GetAllByListStudentAndScholastic(List<int> studentIds, int scholasticId);

        Result Add(StudentGrade studentGrade);

        Result Update(StudentGrade studentGrade);

        Result Delete(int id);

        Result DeleteList(List<int> studentGradeIds);
    }

    public class StudentGradeService : IStudentGradeService
    {
        private readonly IStudentGradeRepository _studentGradeRepository;
        private readonly IUnitOfWork _unitOfWork;

        public StudentGradeService(IStudentGradeRepository studentGradeRepository, IUnitOfWork unitOfWork)
        {
            _studentGradeRepository = studentGradeRepository;
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Despite the name, only grade and Active are filtered, with Student included.
        /// </summary>
        public IEnumerable<StudentGrade> GetAllByScholasticAndGrade(int grade)
        {
            return _studentGradeRepository.GetMulti(x => x.GradeId == grade && x.Active, new[] { "Student" });
        }

        public StudentGrade GetById(int id)
        {
            return _studentGradeRepository.GetSingleById(id);
        }

        public StudentGrade GetByStudentAndGrade(int studentId, int gradeId)
        {
            return _studentGradeRepository.GetStudentAndGrade(studentId, gradeId);
        }

        public StudentGrade GetByStudentAndScholastic(int studentId, int scholasticId)
        {
            // The scholastic is matched through the Grade navigation, and only an active row is
            // considered.
            return _studentGradeRepository.GetSingleByCondition(x => x.StudentId == studentId && x.Grade.ScholasticId == scholasticId && x.Active);
        }

        public IEnumerable<StudentGrade> GetAllByStudent(int studentId)
        {
            // Returns every row for the student, inactive ones included, with Grade loaded.
            return _studentGradeRepository.GetMulti(x => x.StudentId == studentId, new[] { "Grade" });
        }

        public IEnumerable<StudentGrade> GetByGrade(int gradeId, bool active)
        {
            // Active must equal the flag exactly, so false returns only inactive rows.
            return _studentGradeRepository.GetMulti(x => x.GradeId == gradeId && x.Active == active);
        }

        public IEnumerable<Student> GetStudentByGrade(int gradeId, bool active)
        {
            return _studentGradeRepository.GetStudentByGrade(gradeId, active);
        }

        public IEnumerable<Student> GetAllByListStudentAndScholastic(List<int> studentIds, int scholasticId)
        {
            return _studentGradeRepository.GetAllByListStudentAndScholastic(studentIds, scholasticId);
        }

        public Result Add(StudentGrade studentGrade)
        {
            try
            {
                // Add forces Active on and stamps CreateDate.
                studentGrade.Active = true;
                studentGrade.CreateDate = DateTime.Now;
                _studentGradeRepository.Add(studentGrade);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = studentGrade.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(StudentGrade studentGrade)
        {
            try
            {
                // Update sets no timestamp; the row is saved as given.
                _studentGradeRepository.Update(studentGrade);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = studentGrade.ID, Notication = "Cập nhật thành công" };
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
                // The student and the grade themselves are untouched; only this link row is
                // removed.
                _studentGradeRepository.Delete(id);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = id, Notication = "Xóa thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result DeleteList(List<int> studentGradeIds)
        {
            try
            {
                // An empty list deletes nothing and still reports success. ID is left unset
                // because several rows may go.
                _studentGradeRepository.DeleteMulti(x => studentGradeIds.Contains(x.ID));
                _unitOfWork.Commit();
                return new Result { Status = true, Notication = "Xóa thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }
    }
}
