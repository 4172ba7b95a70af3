/*
 * Reads and writes LevelQuestion records through ILevelQuestionRepository. Every write is followed
 * by a commit on the shared IUnitOfWork. Queries filter by the Active flag, by name together with
 * type, or by id, and GetAllByType also sorts by DisplayOrder. Add, Update and Delete never pass
 * exceptions to the caller: each wraps the repository call and the commit in a try block and
 * reports the outcome as a Result, which holds the id and a fixed message on success or the
 * exception message on failure.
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
    public interface ILevelQuestionService
    {
        IEnumerable<LevelQuestion> GetAllByActive(bool active);

        LevelQuestion GetByNameAndType(string name, int typeId);

        LevelQuestion GetById(int id);

        Result Add(LevelQuestion levelQuestion);

        Result Update(LevelQuestion levelQuestion);

        Result Delete(int id);

        IEnumerable<LevelQuestion> GetAllByType(bool active, int typeId);
    }

    public class LevelQuestionService : ILevelQuestionService
    {
        private readonly ILevelQuestionRepository _levelQuestionRepository;
        private readonly IUnitOfWork _unitOfWork;

        public LevelQuestionService(ILevelQuestionRepository levelQuestionRepository, IUnitOfWork unitOfWork)
        {
            _levelQuestionRepository = levelQuestionRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<LevelQuestion> GetAllByActive(bool active)
        {
            // Returns the repository result as it is, with no ordering and no ToList, unlike
            // GetAllByType below.
            return _levelQuestionRepository.GetMulti(x => x.Active == active);
        }

        public LevelQuestion GetByNameAndType(string name, int typeId)
        {
            // Both conditions must hold, so the same name stored under another TypeId is a
            // separate record and is not returned.
            return _levelQuestionRepository.GetSingleByCondition(x => x.Name == name && x.TypeId == typeId);
        }

        public LevelQuestion GetById(int id)
        {
            return _levelQuestionRepository.GetSingleById(id);
        }

        public Result Add(LevelQuestion levelQuestion)
        {
            try
            {
                _levelQuestionRepository.Add(levelQuestion);
                // Commit runs before the Result is built, so the ID put into the Result is read
                // after the save.
                _unitOfWork.Commit();
                return new Result { Status = true, ID = levelQuestion.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                // Any exception from the repository or the commit ends up here; ID is not set, so
                // callers must check Status before using it.
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(LevelQuestion levelQuestion)
        {
            try
            {
                _levelQuestionRepository.Update(levelQuestion);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = levelQuestion.ID, Notication = "Cập nhật thành công" };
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
                _levelQuestionRepository.Delete(id);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = id, Notication = "Xóa thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public IEnumerable<LevelQuestion> GetAllByType(bool active, int typeId)
        {
            // Filters on both Active and TypeId, then sorts by DisplayOrder and materializes the
            // result, so callers get a fixed list in display order.
            return _levelQuestionRepository.GetMulti(x => x.Active == active && x.TypeId == typeId).OrderBy(x => x.DisplayOrder).ToList();
        }
    }
}
