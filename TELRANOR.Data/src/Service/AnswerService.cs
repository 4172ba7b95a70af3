/*
 * Stores and reads answers through the answer repository. Each Add and Update commits at once
 * through the unit of work. Writes report through a Result, and any exception becomes a failed
 * Result whose Notication holds the exception message. The listing methods return only active
 * answers, ordered by ID.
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
    public interface IAnswerService
    {
        Result Add(Answer answer);

        Result Update(Answer answer);

        Answer GetById(int id);

        IEnumerable<Answer> GetAllByQuestion(int questionId);

        IEnumerable<Answer> GetAllByListQuestion(List<int> questionIds);
    }

    public class AnswerService : IAnswerService
    {
        private readonly IAnswerRepository _answerRepository;
        private readonly IUnitOfWork _unitOfWork;

        public AnswerService(IAnswerRepository answerRepository, IUnitOfWork unitOfWork)
        {
            _answerRepository = answerRepository;
            _unitOfWork = unitOfWork;
        }

        public Result Add(Answer answer)
        {
            try
            {
                // A new answer always starts active, with its creation and activation times taken
                // from the local clock.
                answer.Active = true;
                answer.CreateDate = DateTime.Now;
                answer.ActiveDate = DateTime.Now;
                _answerRepository.Add(answer);
                _unitOfWork.Commit();
                // ID is read after Commit, so it carries any key the save assigned.
                return new Result { Status = true, ID = answer.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(Answer answer)
        {
            try
            {
                // Only UpdateDate is stamped. Active and the creation times keep whatever values
                // the caller's object holds.
                answer.UpdateDate = DateTime.Now;
                _answerRepository.Update(answer);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = answer.ID, Notication = "Cập nhật thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Answer GetById(int id)
        {
            // "Question" is passed as an include path for this single-answer lookup.
            return _answerRepository.GetSingleByCondition(x => x.ID == id, new[] { "Question" });
        }

        public IEnumerable<Answer> GetAllByQuestion(int questionId)
        {
            // Inactive answers are left out, and the result is ordered by ID and materialized
            // before it is returned.
            return _answerRepository.GetMulti(x => x.QuestionId == questionId && x.Active).OrderBy(x => x.ID).ToList();
        }

        public IEnumerable<Answer> GetAllByListQuestion(List<int> questionIds)
        {
            // Answers for all listed questions come back in one ID-ordered list. An empty
            // questionIds list gives an empty result.
            return _answerRepository.GetMulti(x => questionIds.Contains(x.QuestionId) && x.Active).OrderBy(x => x.ID).ToList();
        }
    }
}
