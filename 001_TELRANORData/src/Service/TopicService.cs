using System.Collections.Generic;
using System.Linq;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface ITopicService
    {
        IEnumerable<Topic> GetByCourse(int courseId);

        Topic GetById(int id);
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
            return _topicRepository.GetMulti(x => x.CourseId == courseId && x.Active).ToList();
        }

        public Topic GetById(int id)
        {
            return _topicRepository.GetSingleById(id);
        }
    }
}
