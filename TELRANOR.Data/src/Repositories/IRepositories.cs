/*
 * Declares repository contracts, each extending IRepository<T> for one entity. Most add nothing.
 * Several add lookups keyed by a string user id, an int group id, an active flag, grade or
 * scholastic ids, and the implementing classes define the filtering rules. Only the contracts live
 * here.
 */
using System.Collections.Generic;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;

namespace TELRANOR.Data.Repositories
{
    public interface IApplicationGroupMenuRepository : IRepository<ApplicationGroupMenu>
    {
    }

    public interface IApplicationGroupRepository : IRepository<ApplicationGroup>
    {
        IEnumerable<ApplicationGroup> GetListGroupByUserId(string userId);
    }

    public interface IApplicationRoleGroupRepository : IRepository<ApplicationRoleGroup>
    {
    }

    public interface IApplicationRoleRepository : IRepository<ApplicationRole>
    {
        /// <summary>
        /// Takes an int group id, while the user-based lookups here take string user ids.
        /// </summary>
        IEnumerable<ApplicationRole> GetListRoleByGroupId(int groupId);
    }

    public interface IApplicationUserGroupRepository : IRepository<ApplicationUserGroup>
    {
    }

    public interface ICourseRepository : IRepository<Course>
    {
        IEnumerable<Course> GetListCourseByUserId(string userId);
    }

    public interface IDistrictRepository : IRepository<District>
    {
        IEnumerable<District> GetByActive(bool active);
    }

    public interface IGradeRepository : IRepository<Grade>
    {
        IEnumerable<Grade> GetListGradeUserId(string userId);
    }

    public interface IProvinceRepository : IRepository<Province>
    {
    }

    public interface IScholasticRepository : IRepository<Scholastic>
    {
    }

    public interface ISchoolRepository : IRepository<School>
    {
    }

    public interface IStudentGradeRepository : IRepository<StudentGrade>
    {
        /// <summary>
        /// Although this repository is over StudentGrade, these two lookups return Student entities
        /// rather than link rows.
        /// </summary>
        IEnumerable<Student> GetStudentByGrade(int grade, bool active);

        /// <summary>
        /// Takes a list of student ids plus one scholastic id, so a single call covers many
        /// students.
        /// </summary>
        IEnumerable<Student> GetAllByListStudentAndScholastic(List<int> studentIds, int scholastic);

        /// <summary>
        /// Returns one StudentGrade for a student id and grade id pair rather than a list.
        /// </summary>
        StudentGrade GetStudentAndGrade(int student, int grade);
    }

    public interface IStudentRepository : IRepository<Student>
    {
        IEnumerable<Student> GetByGrade(int grade);

        IEnumerable<Student> GetByOtherGrade(int scholastic, int grade);
    }

    public interface ITopicRepository : IRepository<Topic>
    {
    }

    public interface IUserCourseRepository : IRepository<UserCourse>
    {
    }

    public interface IUserGradeGroupRepository : IRepository<UserGradeGroup>
    {
    }

    public interface IUserGradeRepository : IRepository<UserGrade>
    {
    }

    public interface IWardRepository : IRepository<Ward>
    {
    }
}
