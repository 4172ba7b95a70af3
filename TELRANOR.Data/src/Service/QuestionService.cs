/*
 * Finds, adds, updates and deletes questions, resolving a course and topic pair into a set of
 * topic ids first. Most list queries combine that set with filters on the creator name, the name
 * text, the level or the Active flag. Questions belonging to a test are read from the TestQuestion
 * link rows in their stored order, then loaded together and put back into that order. Delete
 * refuses questions still linked to a test. Every write commits right away and returns a Result.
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
    public interface IQuestionService
    {
        IEnumerable<Question> GetUserByActiveAndCourseTopicSearch(int course, int topic, string userName, string search);

        IEnumerable<Question> GetAllByActiveAndCourseToPicSearch(int course, int topic, string search);

        IEnumerable<Question> GetUserByActiveAndCourseTopic(int course, int topic, string userName);

        IEnumerable<Question> GetAllByActiveAndCourseTopic(int course, int topic);

        IEnumerable<Question> GetAllByActiveAndCourseTopicLevel(bool active, int course, int topic, int level);

        IEnumerable<Question> GetUserByActiveAndCourseTopicLevel(bool active, int course, int topic, int level, string userName, bool flag);

        IEnumerable<int> GetIdQuestionbyTest(int testId);

        IEnumerable<Question> GetQuestionByTest(int testId);

        Question GetById(int id);

        Question GetByNameAndTopic(string name, int topicId);

        Result Add(Question question);

        Result Update(Question question);

        Result Delete(int id);
    }

    public class QuestionService : IQuestionService
    {
        private readonly IQuestionRepository _questionRepository;
        private readonly ITopicRepository _topicRepository;
        private readonly ITestQuestionRepository _testQuestionRepository;
        private readonly IUnitOfWork _unitOfWork;

        public QuestionService(IQuestionRepository questionRepository, ITopicRepository topicRepository, ITestQuestionRepository testQuestionRepository, IUnitOfWork unitOfWork)
        {
            _questionRepository = questionRepository;
            _topicRepository = topicRepository;
            _testQuestionRepository = testQuestionRepository;
            _unitOfWork = unitOfWork;
        }

        // chủ đề 0 là tất cả chủ đề của môn
        private List<int> Topics(int course, int topic)
        {
            // Example: topic 12 gives [12] and ignores course; topic 0 with course 5 gives the ids
            // of every topic whose CourseId is 5. If that course has no topics the list is empty,
            // and the queries that use it match nothing.
            return topic != 0 ? new List<int> { topic } : _topicRepository.GetMulti(x => x.CourseId == course).Select(x => x.ID).ToList();
        }

        public IEnumerable<Question> GetUserByActiveAndCourseTopicSearch(int course, int topic, string userName, string search)
        {
            var topics = Topics(course, topic);
            // Restricts to questions created by userName whose Name contains search as a
            // substring.
            return _questionRepository.GetMulti(x => topics.Contains(x.TopicId) && x.CreateBy == userName && x.Name.Contains(search)).ToList();
        }

        public IEnumerable<Question> GetAllByActiveAndCourseToPicSearch(int course, int topic, string search)
        {
            var topics = Topics(course, topic);
            // Same as the per-user search, but with no creator filter.
            return _questionRepository.GetMulti(x => topics.Contains(x.TopicId) && x.Name.Contains(search)).ToList();
        }

        public IEnumerable<Question> GetUserByActiveAndCourseTopic(int course, int topic, string userName)
        {
            var topics = Topics(course, topic);
            // The filter uses the topic set and the creator only; there is no Active condition.
            return _questionRepository.GetMulti(x => topics.Contains(x.TopicId) && x.CreateBy == userName).ToList();
        }

        public IEnumerable<Question> GetAllByActiveAndCourseTopic(int course, int topic)
        {
            var topics = Topics(course, topic);
            // Every question in the topic set, whatever its Active value or creator.
            return _questionRepository.GetMulti(x => topics.Contains(x.TopicId)).ToList();
        }

        public IEnumerable<Question> GetAllByActiveAndCourseTopicLevel(bool active, int course, int topic, int level)
        {
            var topics = Topics(course, topic);
            // The only topic query here that filters on Active, and it also requires an exact
            // LevelId.
            return _questionRepository.GetMulti(x => x.Active == active && topics.Contains(x.TopicId) && x.LevelId == level).ToList();
        }

        public IEnumerable<Question> GetUserByActiveAndCourseTopicLevel(bool active, int course, int topic, int level, string userName, bool flag)
        {
            var topics = Topics(course, topic);
            // Adds a CreateBy match on top of the Active, topic and level conditions.
            return _questionRepository.GetMulti(x => x.Active == active && topics.Contains(x.TopicId) && x.LevelId == level && x.CreateBy == userName).ToList();
        }

        // theo thứ tự đã lưu của đề
        public IEnumerable<int> GetIdQuestionbyTest(int testId)
        {
            // A question linked to the test twice appears twice in this list.
            return _testQuestionRepository.GetMulti(x => x.TestId == testId).OrderBy(x => x.ID).Select(x => x.QuestionId).ToList();
        }

        public IEnumerable<Question> GetQuestionByTest(int testId)
        {
            var ids = GetIdQuestionbyTest(testId).ToList();
            // Loads all the needed questions in one query, asking for their TypeQuestion and
            // LevelQuestion relations.
            var questions = _questionRepository.GetMulti(x => ids.Contains(x.ID), new[] { "TypeQuestion", "LevelQuestion" }).ToList();
            // Rebuilds the test's order from ids. Example: ids [7, 3, 7] give questions 7, 3, 7
            // even though the query returned each question once. First throws if an id has no
            // matching question, and the catch-free method passes that exception on.
            return ids.Select(id => questions.First(x => x.ID == id)).ToList();
        }

        public Question GetById(int id)
        {
            // Also asks for LevelQuestion.TypeQuestion, one level deeper than GetQuestionByTest
            // does.
            return _questionRepository.GetSingleByCondition(x => x.ID == id, new[] { "TypeQuestion", "LevelQuestion.TypeQuestion" });
        }

        public Question GetByNameAndTopic(string name, int topicId)
        {
            // Name and TopicId must both match, so equal names in different topics are separate
            // questions.
            return _questionRepository.GetSingleByCondition(x => x.Name == name && x.TopicId == topicId);
        }

        public Result Add(Question question)
        {
            // Checked before the try block: a blank Name returns a failure at once, with nothing
            // added or committed.
            if (string.IsNullOrWhiteSpace(question.Name))
            {
                return new Result { Status = false, Notication = "Nội dung câu hỏi trống" };
            }
            try
            {
                // Active and both dates are always set here, overriding the caller's values.
                question.Active = true;
                question.CreateDate = DateTime.Now;
                question.ActiveDate = DateTime.Now;
                _questionRepository.Add(question);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = question.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(Question question)
        {
            try
            {
                // Only UpdateDate is stamped; CreateDate and ActiveDate are saved with whatever
                // the passed entity holds.
                question.UpdateDate = DateTime.Now;
                _questionRepository.Update(question);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = question.ID, Notication = "Cập nhật thành công" };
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
                // A question still linked to any test through TestQuestion is refused, so deleting
                // it cannot leave broken test links.
                if (_testQuestionRepository.CheckContains(x => x.QuestionId == id))
                {
                    return new Result { Status = false, Notication = "Câu hỏi đang có trong đề thi, không thể xóa" };
                }
                _questionRepository.Delete(id);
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
