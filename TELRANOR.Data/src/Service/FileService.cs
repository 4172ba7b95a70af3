/*
 * Provides basic create, read, update and delete for File records over a repository and the shared
 * unit of work. File here resolves to the model type from TELRANOR.Model.Models, since System.IO
 * is not imported. Each write calls Commit after the repository call and returns a Result. Any
 * exception is caught and returned as Status false with its message rather than thrown.
 */
using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IFileService
    {
        IEnumerable<File> GetAllByActive(bool active);

        File GetById(int id);

        Result Add(File file);

        Result Update(File file);

        Result Delete(int id);
    }

    public class FileService : IFileService
    {
        private readonly IFileRepository _fileRepository;
        private readonly IUnitOfWork _unitOfWork;

        public FileService(IFileRepository fileRepository, IUnitOfWork unitOfWork)
        {
            _fileRepository = fileRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<File> GetAllByActive(bool active)
        {
            // Passing false returns the inactive files instead of the active ones.
            return _fileRepository.GetMulti(x => x.Active == active);
        }

        public File GetById(int id)
        {
            return _fileRepository.GetSingleById(id);
        }

        public Result Add(File file)
        {
            try
            {
                // Add forces Active to true and sets CreateDate from the local clock, replacing
                // any caller values; Update below stamps nothing.
                file.Active = true;
                file.CreateDate = DateTime.Now;
                _fileRepository.Add(file);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = file.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(File file)
        {
            try
            {
                _fileRepository.Update(file);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = file.ID, Notication = "Cập nhật thành công" };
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
                // On success, the Result echoes the requested id.
                _fileRepository.Delete(id);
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
