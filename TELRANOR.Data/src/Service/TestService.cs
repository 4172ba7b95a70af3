/*
 * Generates numbered codes for tests, adds questions to a test in the given or a shuffled order,
 * links tests to an exam, and removes tests together with their questions and links. Writes go
 * through three repositories that share one unit of work and end in a single Commit. Each
 * bool-returning write turns an exception into false, and shuffling uses one static Random that is
 * shared by all instances and guarded by a lock.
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
    public interface ITestService
    {
        Test GetById(int id);

        Result Add(Test test);

        Result GetCode(int examId, string examCode);

        bool ClearAllTestByExam(int examId);

        bool ClearAllByTest(int examId, int testId);

        bool AddQuestionToTest(List<TestQuestion> items, int testId);

        bool AddQuestionRandomToTest(List<TestQuestion> items, int testId);

        bool AddTestToExam(List<ExamTest> items, int examId);

        IEnumerable<Test> GetTestByExam(int examId);
    }

    public class TestService : ITestService
    {
        private static readonly Random random = new Random();
        private readonly ITestRepository _testRepository;
        private readonly IExamTestRepository _examTestRepository;
        private readonly ITestQuestionRepository _testQuestionRepository;
        private readonly IUnitOfWork _unitOfWork;

        public TestService(ITestRepository testRepository, IExamTestRepository examTestRepository, ITestQuestionRepository testQuestionRepository, IUnitOfWork unitOfWork)
        {
            _testRepository = testRepository;
            _examTestRepository = examTestRepository;
            _testQuestionRepository = testQuestionRepository;
            _unitOfWork = unitOfWork;
        }

        public Test GetById(int id)
        {
            return _testRepository.GetSingleById(id);
        }

        public Result Add(Test test)
        {
            try
            {
                test.Active = true;
                test.CreateDate = DateTime.Now;
                test.ActiveDate = DateTime.Now;
                _testRepository.Add(test);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = test.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        // mã đề con: <mã bộ đề>-<số thứ tự>
        public Result GetCode(int examId, string examCode)
        {
            var prefix = examCode + "-";
            // Names starting with the prefix are loaded, the rest of each name is parsed, and
            // unparsable parts count as 0. With code E1 and names E1-001, E1-007 and E1-x, the
            // next number is 8, giving E1-008; with no match the result is E1-001. The trailing
            // dash keeps E10-001 out of E1's count, and D3 only pads, so 1000 stays 1000.
            var number = _testRepository.GetMulti(x => x.Name.StartsWith(prefix)).ToList()
                .Select(x => int.TryParse(x.Name.Substring(prefix.Length), out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
            return new Result { Status = true, IDString = prefix + number.ToString("D3") };
        }

        public bool ClearAllTestByExam(int examId)
        {
            try
            {
                // Test ids are read from the exam's links before anything is deleted. Questions,
                // tests and links are then queued, and one Commit follows.
                var tests = _examTestRepository.GetMulti(x => x.ExamId == examId).Select(x => x.TestId).ToList();
                Clear(tests);
                _examTestRepository.DeleteMulti(x => x.ExamId == examId);
                _unitOfWork.Commit();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool ClearAllByTest(int examId, int testId)
        {
            try
            {
                // The test and its questions are removed whatever exam they belong to; examId only
                // narrows which links are deleted.
                Clear(new List<int> { testId });
                _examTestRepository.DeleteMulti(x => x.ExamId == examId && x.TestId == testId);
                _unitOfWork.Commit();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Clear(List<int> tests)
        {
            // Question rows are queued before their tests, and neither call commits, so the caller
            // must.
            _testQuestionRepository.DeleteMulti(x => tests.Contains(x.TestId));
            _testRepository.DeleteMulti(x => tests.Contains(x.ID));
        }

        public bool AddQuestionToTest(List<TestQuestion> items, int testId)
        {
            try
            {
                foreach (var item in items)
                {
                    // Only QuestionId is taken from each item, duplicates become separate rows,
                    // and an empty list still commits and returns true.
                    _testQuestionRepository.Add(new TestQuestion { TestId = testId, QuestionId = item.QuestionId });
                }
                _unitOfWork.Commit();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // trộn thứ tự câu hỏi rồi lưu
        public bool AddQuestionRandomToTest(List<TestQuestion> items, int testId)
        {
            // The copy leaves the caller's list in its original order. Because this line is
            // outside any try, a null list throws here instead of returning false.
            var list = items.ToList();
            lock (random)
            {
                // Fisher–Yates shuffle: with three items, i = 2 swaps with a position from 0 to 2,
                // then i = 1 swaps with 0 or 1, so every order is equally likely. Add is then
                // called in the shuffled order.
                for (int i = list.Count - 1; i > 0; i--)
                {
                    int j = random.Next(i + 1);
                    var tmp = list[i];
                    list[i] = list[j];
                    list[j] = tmp;
                }
            }
            return AddQuestionToTest(list, testId);
        }

        public bool AddTestToExam(List<ExamTest> items, int examId)
        {
            try
            {
                foreach (var item in items)
                {
                    _examTestRepository.Add(new ExamTest { ExamId = examId, TestId = item.TestId });
                }
                _unitOfWork.Commit();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public IEnumerable<Test> GetTestByExam(int examId)
        {
            var tests = _examTestRepository.GetMulti(x => x.ExamId == examId).Select(x => x.TestId).ToList();
            // Results are ordered by test id, not by link order.
            return _testRepository.GetMulti(x => tests.Contains(x.ID)).OrderBy(x => x.ID).ToList();
        }
    }
}
