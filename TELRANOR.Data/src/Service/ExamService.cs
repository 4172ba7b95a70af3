/*
 * Manages exams and the per-level entries attached to each exam (ExamLevel), using exam,
 * exam-level and essay-question repositories plus a test service, all sharing one unit of work.
 * Writes follow one pattern: change rows through a repository, Commit, then return a Result or a
 * bool, where any exception becomes a failure value instead of propagating. Deleting an exam is
 * the only multi-step flow. It clears the exam's tests through the test service first, then
 * removes exam levels and essay questions with that ExamId, then the exam itself, with a single
 * Commit for the last three. Codes for new exams are built from the topic id and the current time.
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
    public interface IExamService
    {
        IEnumerable<Exam> GetAllByActive(bool active);

        IEnumerable<Exam> GetAllByActiveAndSearch(bool active, string search);

        IEnumerable<Exam> GetUserByActive(bool active, string userName, bool flag);

        IEnumerable<Exam> GetUserByActiveAndSearch(bool active, string userName, bool flag, string search);

        Exam GetById(int id);

        Result Add(Exam exam);

        Result Update(Exam exam);

        Result Delete(int id);

        Result GetCode(int topicId);

        bool ClearExamLevelToExam(int examId);

        IEnumerable<ExamLevel> GetAllExamLevelByExam(bool active, int examId);

        ExamLevel GetExamLevelById(int id);

        ExamLevel GetExamLevelByExam(bool active, int examId, int levelId);

        Result AddExamLevel(ExamLevel examLevel);

        Result UpdateExamLevel(ExamLevel examLevel);

        Result DeleteExamLevel(int id);
    }

    public class ExamService : IExamService
    {
        private readonly IExamRepository _examRepository;
        private readonly IExamLevelRepository _examLevelRepository;
        private readonly IQuestionEssayRepository _questionEssayRepository;
        /// <summary>
        /// Used only by Delete, to clear the tests belonging to an exam before the exam's own rows
        /// are removed.
        /// </summary>
        private readonly ITestService _testService;
        private readonly IUnitOfWork _unitOfWork;

        public ExamService(IExamRepository examRepository, IExamLevelRepository examLevelRepository, IQuestionEssayRepository questionEssayRepository, ITestService testService, IUnitOfWork unitOfWork)
        {
            _examRepository = examRepository;
            _examLevelRepository = examLevelRepository;
            _questionEssayRepository = questionEssayRepository;
            _testService = testService;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<Exam> GetAllByActive(bool active)
        {
            // ToList runs the query here, so callers receive a materialized list.
            return _examRepository.GetMulti(x => x.Active == active).ToList();
        }

        public IEnumerable<Exam> GetAllByActiveAndSearch(bool active, string search)
        {
            // A substring match on search in either Name or Code is enough for an exam to be
            // included.
            return _examRepository.GetMulti(x => x.Active == active && (x.Name.Contains(search) || x.Code.Contains(search))).ToList();
        }

        public IEnumerable<Exam> GetUserByActive(bool active, string userName, bool flag)
        {
            // Keeps only exams whose CreateBy equals userName exactly, in addition to the Active
            // filter.
            return _examRepository.GetMulti(x => x.Active == active && x.CreateBy == userName).ToList();
        }

        public IEnumerable<Exam> GetUserByActiveAndSearch(bool active, string userName, bool flag, string search)
        {
            return _examRepository.GetMulti(x => x.Active == active && x.CreateBy == userName && (x.Name.Contains(search) || x.Code.Contains(search))).ToList();
        }

        public Exam GetById(int id)
        {
            return _examRepository.GetSingleById(id);
        }

        public Result Add(Exam exam)
        {
            try
            {
                // New exams are always created active. CreateDate and ActiveDate are set from the
                // local clock, overwriting any values the caller placed in those fields.
                exam.Active = true;
                exam.CreateDate = DateTime.Now;
                exam.ActiveDate = DateTime.Now;
                _examRepository.Add(exam);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = exam.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(Exam exam)
        {
            try
            {
                _examRepository.Update(exam);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = exam.ID, Notication = "Cập nhật thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        // xóa bộ đề cùng các đề con, cơ cấu đề và câu hỏi tự luận của nó
        public Result Delete(int id)
        {
            try
            {
                // If the test service reports failure, the method returns before any exam level,
                // essay question or exam row is touched, so those stay in place.
                if (!_testService.ClearAllTestByExam(id))
                    return new Result { Status = false, Notication = "Xóa đề con của bộ đề không thành công" };
                // Rows carrying this ExamId are removed before the exam itself, and the levels,
                // essay questions and exam are all committed by the single Commit call below. An
                // exception at any step returns Status false with the exception message.
                _examLevelRepository.DeleteMulti(x => x.ExamId == id);
                _questionEssayRepository.DeleteMulti(x => x.ExamId == id);
                _examRepository.Delete(id);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = id, Notication = "Xóa thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        // mã bộ đề: BD<chủ đề><thời điểm>, không có dấu '-' (mã đề con là <mã bộ đề>-<số>)
        public Result GetCode(int topicId)
        {
            // The timestamp part is 15 digits: two-digit year, month, day, 24-hour hour, minutes,
            // seconds and milliseconds. Topic 12 therefore yields "BD12" followed by those 15
            // digits. Status is always true, and the code is returned in IDString rather than ID.
            return new Result { Status = true, IDString = "BD" + topicId + DateTime.Now.ToString("yyMMddHHmmssfff") };
        }

        public bool ClearExamLevelToExam(int examId)
        {
            try
            {
                // Removes every exam level of the exam and commits. Exceptions are swallowed and
                // reported only as false, with no message.
                _examLevelRepository.DeleteMulti(x => x.ExamId == examId);
                _unitOfWork.Commit();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public IEnumerable<ExamLevel> GetAllExamLevelByExam(bool active, int examId)
        {
            // Includes the LevelQuestion navigation so each level comes back with it loaded. The
            // results are sorted by ID ascending after the repository filter, then materialized
            // into a list.
            return _examLevelRepository.GetMulti(x => x.Active == active && x.ExamId == examId, new[] { "LevelQuestion" }).OrderBy(x => x.ID).ToList();
        }

        public ExamLevel GetExamLevelById(int id)
        {
            return _examLevelRepository.GetSingleById(id);
        }

        public ExamLevel GetExamLevelByExam(bool active, int examId, int levelId)
        {
            // Looks up the entry for one exam and one LevelId, also matching the Active flag, so
            // an inactive entry is not found when active is true.
            return _examLevelRepository.GetSingleByCondition(x => x.Active == active && x.ExamId == examId && x.LevelId == levelId);
        }

        public Result AddExamLevel(ExamLevel examLevel)
        {
            try
            {
                // Uses the same stamping as Add for exams: the entry is forced active, and
                // CreateDate and ActiveDate are taken from the local clock.
                examLevel.Active = true;
                examLevel.CreateDate = DateTime.Now;
                examLevel.ActiveDate = DateTime.Now;
                _examLevelRepository.Add(examLevel);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = examLevel.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result UpdateExamLevel(ExamLevel examLevel)
        {
            try
            {
                // Only exam levels get UpdateDate stamped on update; Update(Exam) passes the exam
                // through unchanged.
                examLevel.UpdateDate = DateTime.Now;
                _examLevelRepository.Update(examLevel);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = examLevel.ID, Notication = "Cập nhật thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result DeleteExamLevel(int id)
        {
            try
            {
                // Deletes a single level by id, unlike ClearExamLevelToExam, which removes all
                // levels of an exam. Failures come back as a Result carrying the message.
                _examLevelRepository.Delete(id);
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
