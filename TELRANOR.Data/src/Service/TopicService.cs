/*
 * Reads topics by course, id, exact name or Active flag, and adds new topics, committing through
 * the unit of work and reporting the outcome in a Result.
 */
using System.Collections.Generic;
using System.Linq;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;
using System;
using TELRANOR.Model.Common;

namespace TELRANOR.Service
{
    public interface ITopicService
    {
        IEnumerable<Topic> GetByCourse(int courseId);

        Topic GetById(int id);

        Topic GetByNameAndCourse(string name, int courseId);

        Result Add(Topic topic);

        IEnumerable<Topic> GetAllByActive(bool active);
    }

    public class TopicService : ITopicService
    {
        private readonly ITopicRepository _topicRepository;
        private readonly IUnitOfWork _unitOfWork;

        public TopicService(ITopicRepository topicRepository, IUnitOfWork unitOfWork)
        {
            _topicRepository = topicRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<Topic> GetByCourse(int courseId)
        {
            // Returns only active topics of the course; ToList runs the query before returning.
            return _topicRepository.GetMulti(x => x.CourseId == courseId && x.Active).ToList();
        }

        public Topic GetById(int id)
        {
            return _topicRepository.GetSingleById(id);
        }

        public Topic GetByNameAndCourse(string name, int courseId)
        {
            // Exact name match within a course, with no Active filter.
            return _topicRepository.GetSingleByCondition(x => x.Name == name && x.CourseId == courseId);
        }

        public Result Add(Topic topic)
        {
            try
            {
                // A CreateDate supplied by the caller is kept, and only a null one is set to now.
                // Active is not set here, unlike the Add methods of the score, student and test
                // services.
                topic.CreateDate = topic.CreateDate ?? DateTime.Now;
                _topicRepository.Add(topic);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = topic.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public IEnumerable<Topic> GetAllByActive(bool active)
        {
            // Returned as GetMulti gives it, without the ToList used by GetByCourse.
            return _topicRepository.GetMulti(x => x.Active == active);
        }
    }
}
