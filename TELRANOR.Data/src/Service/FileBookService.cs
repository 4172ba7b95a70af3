/*
 * Provides read and add operations for course book files (FileBook). Every query keeps only active
 * rows of the given course and book type, optionally narrowed by lesson type and by a substring of
 * Name. Add stamps the creation time, commits through the shared unit of work and reports the
 * outcome as a Result, turning exceptions into a failed Result with the message.
 */
using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IFileBookService
    {
        IEnumerable<FileBook> GetAllByCourse(int courseId, int typeBookId);

        IEnumerable<FileBook> GetByCourseTypeBookTypeLessonPlan(int courseId, int typeBookId, int typeLessonId);

        IEnumerable<FileBook> GetByCourseTypeBookTypeLessonPlanAndSearch(int courseId, int typeBookId, int typeLessonId, string search);

        Result Add(FileBook fileBook);
    }

    public class FileBookService : IFileBookService
    {
        private readonly IFileBookRepository _fileBookRepository;
        private readonly IUnitOfWork _unitOfWork;

        public FileBookService(IFileBookRepository fileBookRepository, IUnitOfWork unitOfWork)
        {
            _fileBookRepository = fileBookRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<FileBook> GetAllByCourse(int courseId, int typeBookId)
        {
            // Filters only on course and book type; lesson type is not considered, so every active
            // file of that pair is returned.
            return _fileBookRepository.GetMulti(x => x.Active && x.CourseId == courseId && x.TypeBookId == typeBookId);
        }

        // typeLessonId 0: every lesson type
        public IEnumerable<FileBook> GetByCourseTypeBookTypeLessonPlan(int courseId, int typeBookId, int typeLessonId)
        {
            return _fileBookRepository.GetMulti(x => x.Active && x.CourseId == courseId && x.TypeBookId == typeBookId
                && (typeLessonId == 0 || x.TypeLessonId == typeLessonId));
        }

        public IEnumerable<FileBook> GetByCourseTypeBookTypeLessonPlanAndSearch(int courseId, int typeBookId, int typeLessonId, string search)
        {
            // Applies the same filters as the method above with a Name substring test added, so a
            // typeLessonId of 0 still covers every lesson type. For example, (5, 2, 0, "unit")
            // returns the active files of course 5 and book type 2 whose Name contains "unit".
            return _fileBookRepository.GetMulti(x => x.Active && x.CourseId == courseId && x.TypeBookId == typeBookId
                && (typeLessonId == 0 || x.TypeLessonId == typeLessonId) && x.Name.Contains(search));
        }

        public Result Add(FileBook fileBook)
        {
            try
            {
                // Only CreateDate is set here, and Active keeps whatever the caller gave. Because
                // every query in this class requires Active, a file book added with Active false
                // is not returned by any of them.
                fileBook.CreateDate = DateTime.Now;
                _fileBookRepository.Add(fileBook);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = fileBook.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }
    }
}
