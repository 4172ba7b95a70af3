/*
 * Looks up, creates, updates and deletes Student records through the student repository,
 * committing each write through the unit of work. Writes catch any exception and return it as a
 * failed Result carrying the exception message, so callers check Status rather than catching.
 */
using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IStudentService
    {
        IEnumerable<Student> GetAllByGrade(int gradeId);

        Student GetById(int id);

        Student GetByCode(string code);

        Student GetByFullNameAndBirthday(string fullName, DateTime birthDay);

        IEnumerable<Student> GetByOtherGrade(int scholastic, int grade);

        Result Add(Student student);

        Result Update(Student student);

        Result Delete(int id);
    }

    public class StudentService : IStudentService
    {
        private readonly IStudentRepository _studentRepository;
        private readonly IUnitOfWork _unitOfWork;

        public StudentService(IStudentRepository studentRepository, IUnitOfWork unitOfWork)
        {
            _studentRepository = studentRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<Student> GetAllByGrade(int gradeId)
        {
            return _studentRepository.GetByGrade(gradeId);
        }

        public Student GetById(int id)
        {
            return _studentRepository.GetSingleById(id);
        }

        public Student GetByCode(string code)
        {
            return _studentRepository.GetSingleByCondition(x => x.Code == code);
        }

        public Student GetByFullNameAndBirthday(string fullName, DateTime birthDay)
        {
            // tên học sinh được lưu chữ hoa
            var name = fullName.ToUpper().Trim();
            // The input is upper-cased with the current culture and trimmed, so " ab c " becomes
            // "AB C" and inner spaces are kept. BirthDay must equal the stored value exactly,
            // including the time of day. A null fullName throws before the query, since this
            // method has no try block.
            return _studentRepository.GetSingleByCondition(x => x.FullName == name && x.BirthDay == birthDay);
        }

        public IEnumerable<Student> GetByOtherGrade(int scholastic, int grade)
        {
            return _studentRepository.GetByOtherGrade(scholastic, grade);
        }

        public Result Add(Student student)
        {
            try
            {
                // Active and CreateDate are overwritten on every add, whatever the caller set.
                student.Active = true;
                student.CreateDate = DateTime.Now;
                _studentRepository.Add(student);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = student.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(Student student)
        {
            try
            {
                // Only UpdateDate is stamped here, and the rest of the entity is saved as the
                // caller filled it.
                student.UpdateDate = DateTime.Now;
                _studentRepository.Update(student);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = student.ID, Notication = "Cập nhật thành công" };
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
                // Any exception from the delete or the commit ends in the catch, and that Result
                // leaves ID unset.
                _studentRepository.Delete(id);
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
