using System;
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
                _employeeRepository.Update(employee);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = employee.ID, Notication = "Cập nhật thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }
    }
}
