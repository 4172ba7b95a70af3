/*
 * Reads and writes Scholastic records through IScholasticRepository and commits each write on the
 * injected IUnitOfWork. GetByTime matches periods by the calendar years of their start and end
 * only. Add forces the record to active and fills in CreateDate only when it is missing. All
 * writes return a Result holding either the id or the exception message.
 */
using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IScholasticService
    {
        IEnumerable<Scholastic> GetAllByActive(bool active);

        Scholastic GetByTime(DateTime fromTime, DateTime toTime);

        Scholastic GetByName(string name);

        Scholastic GetById(int id);

        Result Add(Scholastic scholastic);

        Result Update(Scholastic scholastic);

        Result Delete(int id);
    }

    public class ScholasticService : IScholasticService
    {
        private readonly IScholasticRepository _scholasticRepository;
        private readonly IUnitOfWork _unitOfWork;

        public ScholasticService(IScholasticRepository scholasticRepository, IUnitOfWork unitOfWork)
        {
            _scholasticRepository = scholasticRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<Scholastic> GetAllByActive(bool active)
        {
            // Returned unsorted, exactly as the repository gives it.
            return _scholasticRepository.GetMulti(x => x.Active == active);
        }

        public Scholastic GetByTime(DateTime fromTime, DateTime toTime)
        {
            // The years are copied into plain int locals, so the condition below compares the
            // stored dates' years with fixed numbers.
            int fromYear = fromTime.Year, toYear = toTime.Year;
            // Only years are compared: fromTime 2023-09-05 and toTime 2024-05-31 match any record
            // with FromTime in 2023 and ToTime in 2024, whatever the day or month.
            return _scholasticRepository.GetSingleByCondition(x => x.FromTime.Year == fromYear && x.ToTime.Year == toYear);
        }

        public Scholastic GetByName(string name)
        {
            // Exact equality on Name.
            return _scholasticRepository.GetSingleByCondition(x => x.Name == name);
        }

        public Scholastic GetById(int id)
        {
            return _scholasticRepository.GetSingleById(id);
        }

        public Result Add(Scholastic scholastic)
        {
            try
            {
                // Every added record is stored active, whatever the caller set.
                scholastic.Active = true;
                // A CreateDate supplied by the caller is kept; only a null one is replaced with
                // the current local time.
                scholastic.CreateDate = scholastic.CreateDate ?? DateTime.Now;
                _scholasticRepository.Add(scholastic);
                // The ID is read for the Result after this commit.
                _unitOfWork.Commit();
                return new Result { Status = true, ID = scholastic.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(Scholastic scholastic)
        {
            try
            {
                // No field is stamped on update, so Active and CreateDate are saved as the caller
                // sends them.
                _scholasticRepository.Update(scholastic);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = scholastic.ID, Notication = "Cập nhật thành công" };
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
                // Deletes by key with no lookup first; repository or commit errors become Status
                // false.
                _scholasticRepository.Delete(id);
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
