/*
 * Reads and writes Level records through ILevelRepository and commits each change on the injected
 * IUnitOfWork. Lookups match one field each: the Active flag, the numeric Value, the Name or the
 * key. Add, Update and Delete wrap the repository call and the commit in a try block. Each returns
 * a Result with Status true, the id and a fixed message, or Status false with the exception text.
 */
using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface ILevelService
    {
        IEnumerable<Level> GetAllByActive(bool active);

        Level GetByValue(int value);

        Level GetByName(string name);

        Level GetById(int id);

        Result Add(Level level);

        Result Update(Level level);

        Result Delete(int id);
    }

    public class LevelService : ILevelService
    {
        private readonly ILevelRepository _levelRepository;
        private readonly IUnitOfWork _unitOfWork;

        public LevelService(ILevelRepository levelRepository, IUnitOfWork unitOfWork)
        {
            _levelRepository = levelRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<Level> GetAllByActive(bool active)
        {
            return _levelRepository.GetMulti(x => x.Active == active);
        }

        public Level GetByValue(int value)
        {
            // Matches on the Value field rather than the ID key, so two different columns can both
            // identify a level.
            return _levelRepository.GetSingleByCondition(x => x.Value == value);
        }

        public Level GetByName(string name)
        {
            // Exact equality on Name; no trimming or partial matching is done here.
            return _levelRepository.GetSingleByCondition(x => x.Name == name);
        }

        public Level GetById(int id)
        {
            return _levelRepository.GetSingleById(id);
        }

        public Result Add(Level level)
        {
            try
            {
                _levelRepository.Add(level);
                // The commit is what persists the added level; the ID reported below is read only
                // after it.
                _unitOfWork.Commit();
                return new Result { Status = true, ID = level.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                // A failed add or commit is reported, not thrown, and the ID field stays unset.
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(Level level)
        {
            try
            {
                _levelRepository.Update(level);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = level.ID, Notication = "Cập nhật thành công" };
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
                // Deletes by key with no existence check in this method; whatever the repository
                // or the commit raises for the id is turned into a failed Result by the catch
                // below.
                _levelRepository.Delete(id);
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
