/*
 * Reads, adds, updates and deletes TypeQuestion records, filtered by Active, Choice, name or id.
 * Each write calls the repository and then Commit on the unit of work inside one try block,
 * returning a Result whose Notication holds the exception message on failure. Unlike the score and
 * student services, Add sets no Active flag or dates, so the caller must fill them.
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
    public interface ITypeQuestionService
    {
        IEnumerable<TypeQuestion> GetAllByActive(bool active);

        TypeQuestion GetByName(string name);

        TypeQuestion GetById(int id);

        Result Add(TypeQuestion typeQuestion);

        Result Update(TypeQuestion typeQuestion);

        Result Delete(int id);

        IEnumerable<TypeQuestion> GetAllByChoiceAndActive(bool choice, bool active);
    }

    public class TypeQuestionService : ITypeQuestionService
    {
        private readonly ITypeQuestionRepository _typeQuestionRepository;
        private readonly IUnitOfWork _unitOfWork;

        public TypeQuestionService(ITypeQuestionRepository typeQuestionRepository, IUnitOfWork unitOfWork)
        {
            _typeQuestionRepository = typeQuestionRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<TypeQuestion> GetAllByActive(bool active)
        {
            // Returned without ToList, unlike GetAllByChoiceAndActive, so the query behind it is
            // not forced here.
            return _typeQuestionRepository.GetMulti(x => x.Active == active);
        }

        public TypeQuestion GetByName(string name)
        {
            // Exact name match with no Active filter, so an inactive type can be found.
            return _typeQuestionRepository.GetSingleByCondition(x => x.Name == name);
        }

        public TypeQuestion GetById(int id)
        {
            return _typeQuestionRepository.GetSingleById(id);
        }

        public Result Add(TypeQuestion typeQuestion)
        {
            try
            {
                _typeQuestionRepository.Add(typeQuestion);
                _unitOfWork.Commit();
                // ID is read after Commit, so it reflects the entity once the commit has run.
                return new Result { Status = true, ID = typeQuestion.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(TypeQuestion typeQuestion)
        {
            try
            {
                _typeQuestionRepository.Update(typeQuestion);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = typeQuestion.ID, Notication = "Cập nhật thành công" };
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
                // Any exception from the delete or the commit yields a Result with no ID.
                _typeQuestionRepository.Delete(id);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = id, Notication = "Xóa thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public IEnumerable<TypeQuestion> GetAllByChoiceAndActive(bool choice, bool active)
        {
            // Both flags must match, so passing active = false returns only the inactive types of
            // that choice.
            return _typeQuestionRepository.GetMulti(x => x.Choice == choice && x.Active == active).ToList();
        }
    }
}
