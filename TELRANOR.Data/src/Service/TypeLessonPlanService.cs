/*
 * Read-only access to TypeLessonPlan records: the full list, or one record by exact name, with no
 * unit of work because nothing is written.
 */
using System.Collections.Generic;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface ITypeLessonPlanService
    {
        IEnumerable<TypeLessonPlan> GetAllTypeLessonPlans();

        TypeLessonPlan GetTypeLessonPlanByName(string name);
    }

    public class TypeLessonPlanService : ITypeLessonPlanService
    {
        private readonly ITypeLessonPlanRepository _typeLessonPlanRepository;

        public TypeLessonPlanService(ITypeLessonPlanRepository typeLessonPlanRepository)
        {
            _typeLessonPlanRepository = typeLessonPlanRepository;
        }

        public IEnumerable<TypeLessonPlan> GetAllTypeLessonPlans()
        {
            // Returns every record as the repository gives it, with no filter or ordering applied
            // here.
            return _typeLessonPlanRepository.GetAll();
        }

        public TypeLessonPlan GetTypeLessonPlanByName(string name)
        {
            // Exact Name match with no Active filter.
            return _typeLessonPlanRepository.GetSingleByCondition(x => x.Name == name);
        }
    }
}
