/*
 * Finds students through their active StudentGrade rows in two steps: load the matching student
 * IDs into a list, then query Students by membership in that list.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;
using System.Collections.Generic;
using System.Linq;

namespace TELRANOR.Data.Repositories
{
    public class StudentRepository : RepositoryBase<Student>, IStudentRepository
    {
        public StudentRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }

        /// <summary>
        /// A student with no active row for this grade is left out; an empty ID list yields no
        /// students.
        /// </summary>
        public IEnumerable<Student> GetByGrade(int grade)
        {
            var studentGrades = DbContext.StudentGrades.Where(g => g.GradeId == grade && g.Active == true);

            List<int> listIdStudent = studentGrades.Select(x => x.StudentId).ToList();

            var result = DbContext.Students.Where(g => listIdStudent.Contains(g.ID));

            return result;
        }

        /// <summary>
        /// Excludes students who are active in the given grade or in any grade of the scholastic;
        /// for example, grade 5 with scholastic 2 drops anyone active in grade 5 or in a
        /// scholastic-2 grade, and returns the rest.
        /// </summary>
        public IEnumerable<Student> GetByOtherGrade(int scholastic, int grade)
        {
            var studentGrades = DbContext.StudentGrades.Where(g =>  g.Active == true && (g.GradeId == grade || g.Grade.ScholasticId == scholastic));

            List<int> listIdStudent = studentGrades.Select(x => x.StudentId).ToList();

            var result = DbContext.Students.Where(g => !listIdStudent.Contains(g.ID));

            return result;
        }
    }
}
