/*
 * Manages districts through the district repository and a unit of work. Add, Update and Delete
 * commit at once and return a Result that holds the int id on success or the exception message on
 * failure. The lookups by province and by partial name consider only active districts. The lookups
 * by code, by exact name and province, and by id do not filter on the active flag.
 */
using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IDistrictService
    {
        IEnumerable<District> GetAllByActive(bool active);

        District GetByCode(string code);

        District GetByNameAndProvince(string name, int provinceId);

        District GetById(int id);

        Result Add(District district);

        Result Update(District district);

        Result Delete(int id);

        IEnumerable<District> GetByProvince(int provinceId);

        District GetByContainName(string name, int provinceId);
    }

    public class DistrictService : IDistrictService
    {
        private readonly IDistrictRepository _districtRepository;
        private readonly IUnitOfWork _unitOfWork;

        public DistrictService(IDistrictRepository districtRepository, IUnitOfWork unitOfWork)
        {
            _districtRepository = districtRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<District> GetAllByActive(bool active)
        {
            // Leaves the active filter to the repository's own GetByActive instead of GetMulti.
            return _districtRepository.GetByActive(active);
        }

        public District GetByCode(string code)
        {
            // Matches on code alone, with no province or active filter.
            return _districtRepository.GetSingleByCondition(x => x.Code == code);
        }

        public District GetByNameAndProvince(string name, int provinceId)
        {
            // The name must match exactly, and only within the given province.
            return _districtRepository.GetSingleByCondition(x => x.Name == name && x.ProvinceId == provinceId);
        }

        public District GetById(int id)
        {
            return _districtRepository.GetSingleById(id);
        }

        public Result Add(District district)
        {
            try
            {
                _districtRepository.Add(district);
                _unitOfWork.Commit();
                // ID is read after Commit, so any key assigned by the save is returned.
                return new Result { Status = true, ID = district.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(District district)
        {
            try
            {
                _districtRepository.Update(district);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = district.ID, Notication = "Cập nhật thành công" };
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
                // Removal is by int key, and the Result echoes the id given.
                _districtRepository.Delete(id);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = id, Notication = "Xóa thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public IEnumerable<District> GetByProvince(int provinceId)
        {
            // Inactive districts of the province are left out.
            return _districtRepository.GetMulti(x => x.Active && x.ProvinceId == provinceId);
        }

        public District GetByContainName(string name, int provinceId)
        {
            // Substring match among the active districts of one province. For example, name "An"
            // matches any such district whose Name contains "An".
            return _districtRepository.GetSingleByCondition(x => x.Active && x.ProvinceId == provinceId && x.Name.Contains(name));
        }
    }
}
