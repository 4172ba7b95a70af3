/*
 * Lists and adds essay questions tied to an exam through ExamId. The list is filtered by the
 * Active flag and the exam and is sorted by ID. Add fills in Active and both dates itself before
 * saving and committing. It reports the outcome as a Result instead of throwing.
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
    public interface IQuestionEssayService
    {
        IEnumerable<QuestionEssay> GetAllQuestionEssayByExam(bool active, int examId);

        Result Add(QuestionEssay questionEssay);
    }

    public class QuestionEssayService : IQuestionEssayService
    {
        private readonly IQuestionEssayRepository _questionEssayRepository;
        private readonly IUnitOfWork _unitOfWork;

        public QuestionEssayService(IQuestionEssayRepository questionEssayRepository, IUnitOfWork unitOfWork)
        {
            _questionEssayRepository = questionEssayRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<QuestionEssay> GetAllQuestionEssayByExam(bool active, int examId)
        {
            // Sorting by ID gives the stored order, and ToList hands back a fixed list.
            return _questionEssayRepository.GetMulti(x => x.Active == active && x.ExamId == examId).OrderBy(x => x.ID).ToList();
        }

        public Result Add(QuestionEssay questionEssay)
        {
            try
            {
                // Any Active value or dates supplied by the caller are replaced: the question is
                // always stored active.
                questionEssay.Active = true;
                questionEssay.CreateDate = DateTime.Now;
                // CreateDate and ActiveDate come from two separate DateTime.Now calls, so they can
                // differ by a tiny amount.
                questionEssay.ActiveDate = DateTime.Now;
                _questionEssayRepository.Add(questionEssay);
                // The ID in the Result is read after this commit.
                _unitOfWork.Commit();
                return new Result { Status = true, ID = questionEssay.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }
    }
}
