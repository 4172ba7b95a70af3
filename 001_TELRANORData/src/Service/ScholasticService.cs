using System;
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IScholasticService
    {
        IEnumerable<Scholastic> GetAllByActive(bool active);

        Scholastic GetById(int id);

        Scholastic GetByTime(DateTime fromTime, DateTime toTime);

        Result Add(Scholastic scholastic);
    }

    public class ScholasticService : IScholasticService
    {
        private readonly IScholasticRepository _scholasticRepository;
        private readonly IUnitOfWork _unitOfWork;

        public ScholasticService(IScholasticRepository scholasticRepository, IUnitOfWork unitOfWork)
        {
            _scholasticRepository = scholasticRepository;
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<Scholastic> GetAllByActive(bool active)
        {
            return _scholasticRepository.GetMulti(x => x.Active == active);
        }

        public Scholastic GetById(int id)
        {
            return _scholasticRepository.GetSingleById(id);
        }

        public Scholastic GetByTime(DateTime fromTime, DateTime toTime)
        {
            return _scholasticRepository.GetSingleByCondition(x => x.FromTime.Year == fromTime.Year && x.ToTime.Year == toTime.Year);
        }

        public Result Add(Scholastic scholastic)
        {
            try
            {
                scholastic.Active = true;
                scholastic.CreateDate = DateTime.Now;
                _scholasticRepository.Add(scholastic);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = scholastic.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }
    }
}
