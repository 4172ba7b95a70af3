/*
 * Provides read and add operations for course library files (FileLibrary). Queries always require
 * Active and a matching course. The filtered variants narrow further by topic and by library type,
 * and optionally by a Name substring. Add forces the new row active, stamps CreateDate, commits
 * through the shared unit of work and returns a Result, with exceptions turned into a failed
 * Result carrying the message.
 */
using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IFileLibraryService
    {
        IEnumerable<FileLibrary> GetAllByCourse(int courseId);

        IEnumerable<FileLibrary> GetAllByCourseTopicTypeLibrary(int courseId, int topicId, int typeLibraryId);

        IEnumerable<FileLibrary> GetAllByCourseTopicTypeLibraryAndSearch(int courseId, int topicId, int typeLibraryId, string search);

        Result Add(FileLibrary fileLibrary);
    }

    public class FileLibraryService : IFileLibraryService
    {
        private readonly IFileLibraryRepository _fileLibraryRepository;
        private readonly IUnitOfWork _unitOfWork;

        public FileLibraryService(IFileLibraryRepository fileLibraryRepository, IUnitOfWork unitOfWork)
        {
            _fileLibraryRepository = fileLibraryRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<FileLibrary> GetAllByCourse(int courseId)
        {
            return _fileLibraryRepository.GetMulti(x => x.Active && x.CourseId == courseId);
        }

        // topicId 0 / typeLibraryId 0: every topic / every type
        public IEnumerable<FileLibrary> GetAllByCourseTopicTypeLibrary(int courseId, int topicId, int typeLibraryId)
        {
            // Each of the two filters is skipped independently when its id is 0. For example,
            // topicId 0 with typeLibraryId 3 returns the course's active files of type 3 in any
            // topic, while 0 and 0 return the same rows as GetAllByCourse.
            return _fileLibraryRepository.GetMulti(x => x.Active && x.CourseId == courseId
                && (topicId == 0 || x.TopicId == topicId) && (typeLibraryId == 0 || x.TypeLibraryId == typeLibraryId));
        }

        public IEnumerable<FileLibrary> GetAllByCourseTopicTypeLibraryAndSearch(int courseId, int topicId, int typeLibraryId, string search)
        {
            // Adds a Name substring test on top of the same topic and type rules as the method
            // above.
            return _fileLibraryRepository.GetMulti(x => x.Active && x.CourseId == courseId
                && (topicId == 0 || x.TopicId == topicId) && (typeLibraryId == 0 || x.TypeLibraryId == typeLibraryId)
                && x.Name.Contains(search));
        }

        public Result Add(FileLibrary fileLibrary)
        {
            try
            {
                // The row is forced active so the new file is visible to the Active-filtered
                // queries above.
                fileLibrary.Active = true;
                fileLibrary.CreateDate = DateTime.Now;
                _fileLibraryRepository.Add(fileLibrary);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = fileLibrary.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }
    }
}
