/*
 * Reads, adds, updates and deletes TypeScore records by Active flag, name or id, committing each
 * write through the unit of work. A write that throws is caught and returned as a Result with
 * Status false and the exception message, while a successful one returns the entity id.
 */
using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface ITypeScoreService
    {
        IEnumerable<TypeScore> GetAllByActive(bool active);

        TypeScore GetByName(string name);

        TypeScore GetById(int id);

        Result Add(TypeScore typeScore);

        Result Update(TypeScore typeScore);

        Result Delete(int id);
    }

    public class TypeScoreService : ITypeScoreService
    {
        private readonly ITypeScoreRepository _typeScoreRepository;
        private readonly IUnitOfWork _unitOfWork;

        public TypeScoreService(ITypeScoreRepository typeScoreRepository, IUnitOfWork unitOfWork)
        {
            _typeScoreRepository = typeScoreRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<TypeScore> GetAllByActive(bool active)
        {
            // Pass false to list only the inactive types; the result is returned without ToList.
            return _typeScoreRepository.GetMulti(x => x.Active == active);
        }

        public TypeScore GetByName(string name)
        {
            // Exact Name match with no Active filter.
            return _typeScoreRepository.GetSingleByCondition(x => x.Name == name);
        }

        public TypeScore GetById(int id)
        {
            return _typeScoreRepository.GetSingleById(id);
        }

        public Result Add(TypeScore typeScore)
        {
            try
            {
                // Nothing is stamped on the entity before it is added, so Active and any dates are
                // whatever the caller set.
                _typeScoreRepository.Add(typeScore);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = typeScore.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(TypeScore typeScore)
        {
            try
            {
                // Update receives the entity unchanged, with no UpdateDate stamp, unlike
                // StudentService.Update.
                _typeScoreRepository.Update(typeScore);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = typeScore.ID, Notication = "Cập nhật thành công" };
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
                // Any exception from the delete or the commit ends in the catch, whose Result
                // leaves ID unset.
                _typeScoreRepository.Delete(id);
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
