/*
 * Wraps the employee repository and the shared unit of work. Reads go straight to the repository.
 * Add, Update and Delete each make one repository call, then call Commit, then turn the outcome
 * into a Result. Any exception from the repository or from Commit is caught and returned as a
 * Result with Status false and the exception message in Notication, so callers must check Status
 * rather than catch.
 */
using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IEmployeeService
    {
        Employee GetById(int id);

        Result Update(Employee employee);

        IEnumerable<Employee> GetAllByActive(bool active);

        Employee GetByCode(string code);

        Employee GetByFullNameAndBirthday(string fullName, DateTime birthDay);

        Result Add(Employee employee);

        Result Delete(int id);
    }

    public class EmployeeService : IEmployeeService
    {
        private readonly IEmployeeRepository _employeeRepository;
        private readonly IUnitOfWork _unitOfWork;

        public EmployeeService(IEmployeeRepository employeeRepository, IUnitOfWork unitOfWork)
        {
            _employeeRepository = employeeRepository;
            _unitOfWork = unitOfWork;
        }

        public Employee GetById(int id)
        {
            return _employeeRepository.GetSingleById(id);
        }

        public Result Update(Employee employee)
        {
            try
            {
                // Nothing is stamped here, unlike several other services. The entity reaches the
                // repository exactly as received, and the ID in the Result is read back from it
                // after Commit.
                _employeeRepository.Update(employee);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = employee.ID, Notication = "Cập nhật thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public IEnumerable<Employee> GetAllByActive(bool active)
        {
            return _employeeRepository.GetMulti(x => x.Active == active);
        }

        public Employee GetByCode(string code)
        {
            return _employeeRepository.GetSingleByCondition(x => x.Code == code);
        }

        public Employee GetByFullNameAndBirthday(string fullName, DateTime birthDay)
        {
            // The name is trimmed and upper-cased before comparison, so "  abc " is searched as
            // "ABC"; ToUpper uses the current culture. The stored FullName is compared with this
            // normalized form, not with the raw argument. A null fullName stays null, and the
            // condition then compares FullName with null.
            var name = fullName?.ToUpper().Trim();
            return _employeeRepository.GetSingleByCondition(x => x.FullName == name && x.BirthDay == birthDay);
        }

        public Result Add(Employee employee)
        {
            try
            {
                _employeeRepository.Add(employee);
                // employee.ID is read only after Commit, so the Result carries whatever ID the
                // entity holds once the commit has run.
                _unitOfWork.Commit();
                return new Result { Status = true, ID = employee.ID, Notication = "Thêm mới thành công" };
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
                // Only the id is needed. As long as nothing throws, the Result echoes the
                // requested id back.
                _employeeRepository.Delete(id);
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
