/*
 * Looks up wards by Active flag, code, district, and exact or partial name, and adds, updates and
 * deletes them. Each write is committed through the unit of work and reported in a Result. The
 * district lookups keep only active wards, while the code, id and exact-name lookups do not filter
 * on Active.
 */
using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IWardService
    {
        IEnumerable<Ward> GetAllByActive(bool active);

        Ward GetByCode(string code);

        Ward GetByNameAndDistrict(string name, int districtId);

        Ward GetById(int id);

        Result Add(Ward ward);

        Result Update(Ward ward);

        Result Delete(int id);

        IEnumerable<Ward> GetAllByDistrict(int districtId);

        Ward GetByContainName(string name, int districtId);
    }

    public class WardService : IWardService
    {
        private readonly IWardRepository _wardRepository;
        private readonly IUnitOfWork _unitOfWork;

        public WardService(IWardRepository wardRepository, IUnitOfWork unitOfWork)
        {
            _wardRepository = wardRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<Ward> GetAllByActive(bool active)
        {
            return _wardRepository.GetMulti(x => x.Active == active);
        }

        public Ward GetByCode(string code)
        {
            return _wardRepository.GetSingleByCondition(x => x.Code == code);
        }

        public Ward GetByNameAndDistrict(string name, int districtId)
        {
            // Exact name match within a district, whether the ward is active or not;
            // GetByContainName below does the partial match.
            return _wardRepository.GetSingleByCondition(x => x.Name == name && x.DistrictId == districtId);
        }

        public Ward GetById(int id)
        {
            return _wardRepository.GetSingleById(id);
        }

        public Result Add(Ward ward)
        {
            try
            {
                // The ward is added as given, with no Active flag or date set here.
                _wardRepository.Add(ward);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = ward.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(Ward ward)
        {
            try
            {
                _wardRepository.Update(ward);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = ward.ID, Notication = "Cập nhật thành công" };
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
                // Any exception from the delete or the commit is returned as a failed Result
                // without an ID.
                _wardRepository.Delete(id);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = id, Notication = "Xóa thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public IEnumerable<Ward> GetAllByDistrict(int districtId)
        {
            // Returns the active wards of one district, without ToList.
            return _wardRepository.GetMulti(x => x.Active && x.DistrictId == districtId);
        }

        public Ward GetByContainName(string name, int districtId)
        {
            // The name is matched as a substring among the active wards of the district. A name
            // "Ab" matches both "Ab" and "Xab", and an empty name matches every active ward there.
            // When several match, which one is returned is left to GetSingleByCondition.
            return _wardRepository.GetSingleByCondition(x => x.Active && x.DistrictId == districtId && x.Name.Contains(name));
        }
    }
}
