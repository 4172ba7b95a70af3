using TELRANOR.Model.Models;
using TELRANOR.Web.Models;

namespace TELRANOR.Web.Infrastructure.Extensions
{
    /// <summary>
    /// Each method copies a view model's editable fields onto an existing entity. No ID is copied,
    /// so the entity keeps its key, and nothing is saved here.
    /// </summary>
    public static class CatalogueExtensions
    {
        /// <summary>
        /// A null view model throws NullReferenceException. Fields not listed keep their stored
        /// values.
        /// </summary>
        public static void UpdateProvince(this Province province, ProvinceViewModel vm)
        {
            province.Code = vm.Code;
            province.Name = vm.Name;
        }

        public static void UpdateDistrict(this District district, DistrictViewModel vm)
        {
            district.Code = vm.Code;
            district.Name = vm.Name;
            // Moves the district by changing ProvinceId only.
            district.ProvinceId = vm.ProvinceId;
        }

        public static void UpdateWard(this Ward ward, WardViewModel vm)
        {
            ward.Code = vm.Code;
            ward.Name = vm.Name;
            ward.DistrictId = vm.DistrictId;
        }

        public static void UpdateScholastic(this Scholastic scholastic, ScholasticViewModel vm)
        {
            scholastic.Name = vm.Name;
            scholastic.FromTime = vm.FromTime;
            scholastic.ToTime = vm.ToTime;
        }

        public static void UpdateGradeGroup(this GradeGroup gradeGroup, GradeGroupViewModel vm)
        {
            gradeGroup.Name = vm.Name;
            gradeGroup.Number = vm.Number;
            gradeGroup.SchoolId = vm.SchoolId;
        }

        public static void UpdateGrade(this Grade grade, GradeViewModel vm)
        {
            grade.Name = vm.Name;
            grade.Prefix = vm.Prefix;
            // Grade links to both a scholastic and a grade group, so both ids are replaced
            // together.
            grade.ScholasticId = vm.ScholasticId;
            grade.GradeGroupId = vm.GradeGroupId;
        }

        public static void UpdateCourse(this Course course, CourseViewModel vm)
        {
            course.Name = vm.Name;
            course.GradeGroupId = vm.GradeGroupId;
        }

        public static void UpdateLevel(this Level level, LevelViewModel vm)
        {
            level.Name = vm.Name;
            level.Value = vm.Value;
        }

        public static void UpdateTypeQuestion(this TypeQuestion typeQuestion, TypeQuestionViewModel vm)
        {
            typeQuestion.Name = vm.Name;
            typeQuestion.Choice = vm.Choice;
            // DisplayOrder and Choice are copied as given, with no range check.
            typeQuestion.DisplayOrder = vm.DisplayOrder;
        }

        public static void UpdateTypeScore(this TypeScore typeScore, TypeScoreViewModel vm)
        {
            // Only the name is editable.
            typeScore.Name = vm.Name;
        }

        public static void UpdateLevelQuestion(this LevelQuestion levelQuestion, LevelQuestionViewModel vm)
        {
            levelQuestion.Name = vm.Name;
            levelQuestion.TypeId = vm.TypeId;
            levelQuestion.DisplayOrder = vm.DisplayOrder;
        }
    }
}
