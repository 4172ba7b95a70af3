/*
 * Reads and writes Province records through IProvinceRepository and commits each write on the
 * injected IUnitOfWork. Exact lookups match Code, Name or id. GetByContainName is a looser lookup
 * that only considers active provinces. Writes are wrapped in try blocks and report success or the
 * exception message through a Result, so callers read Status rather than catching.
 */
using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IProvinceService
    {
        IEnumerable<Province> GetAllByActive(bool active);

        Province GetByCode(string code);

        Province GetByName(string name);

        Province GetById(int id);

        Result Add(Province province);

        Result Update(Province province);

        Result Delete(int id);

        Province GetByContainName(string name);
    }

    public class ProvinceService : IProvinceService
    {
        private readonly IProvinceRepository _provinceRepository;
        private readonly IUnitOfWork _unitOfWork;

        public ProvinceService(IProvinceRepository provinceRepository, IUnitOfWork unitOfWork)
        {
            _provinceRepository = provinceRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<Province> GetAllByActive(bool active)
        {
            // No ordering is applied, so the order is whatever the repository returns.
            return _provinceRepository.GetMulti(x => x.Active == active);
        }

        public Province GetByCode(string code)
        {
            // Exact match on Code; a province whose code differs only in spacing or case is not
            // found by this method.
            return _provinceRepository.GetSingleByCondition(x => x.Code == code);
        }

        public Province GetByName(string name)
        {
            // Exact equality on Name, unlike GetByContainName, which does a partial match.
            return _provinceRepository.GetSingleByCondition(x => x.Name == name);
        }

        public Province GetById(int id)
        {
            return _provinceRepository.GetSingleById(id);
        }

        public Result Add(Province province)
        {
            try
            {
                _provinceRepository.Add(province);
                // Committing before the Result is built means the returned ID is read after the
                // save.
                _unitOfWork.Commit();
                return new Result { Status = true, ID = province.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                // The failure Result carries only the exception message, with no ID.
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(Province province)
        {
            try
            {
                _provinceRepository.Update(province);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = province.ID, Notication = "Cập nhật thành công" };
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
                // Removes by key without loading the entity first; any error from here or from the
                // commit becomes a failed Result.
                _provinceRepository.Delete(id);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = id, Notication = "Xóa thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Province GetByContainName(string name)
        {
            // Only active provinces are considered, and name must occur anywhere inside Name: for
            // example, name "Nam" would match any active province whose Name contains that text,
            // and a single one of them is returned.
            return _provinceRepository.GetSingleByCondition(x => x.Active && x.Name.Contains(name));
        }
    }
}
