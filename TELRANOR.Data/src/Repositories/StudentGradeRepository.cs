/*
 * Answers student lookups from StudentGrade rows, which link a student to a grade and carry an
 * Active flag; the first method loads its list at once, and the second returns a deferred query.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;
using System.Collections.Generic;
using System.Linq;

namespace TELRANOR.Data.Repositories
{
    public class StudentGradeRepository : RepositoryBase<StudentGrade>, IStudentGradeRepository
    {
        public StudentGradeRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }

        /// <summary>
        /// Only rows whose Active equals the argument match, so passing false lists students whose
        /// links are inactive; ToList runs the query here.
        /// </summary>
        public IEnumerable<Student> GetStudentByGrade(int grade, bool active)
        {
            var students = DbContext.Students
                .Join(DbContext.StudentGrades,
                    g => g.ID,
                    ug => ug.StudentId,
                    (g, ug) => new { g, ug })
                .Where(h => h.ug.GradeId == grade && h.ug.Active == active)
                .Select(h => h.g);

            var result = students.ToList();

            return result;
        }

        /// <summary>
        /// Filters on the grade's ScholasticId through the Grade navigation; an empty studentIds
        /// list gives no students, and a student active in two grades there appears twice.
        /// </summary>
        public IEnumerable<Student> GetAllByListStudentAndScholastic(List<int> studentIds, int scholastic)
        {
            var students = DbContext.StudentGrades
                .Join(DbContext.Students,
                    g => g.StudentId,
                    st => st.ID,
                    (g, st) => new { g, st })
                .Where(h => h.g.Grade.ScholasticId == scholastic && h.g.Active == true && studentIds.Contains(h.g.StudentId))
                .Select(h => h.st);

            return students;
        }

        public StudentGrade GetStudentAndGrade(int student, int grade)
        {
            // Returns null when no row links that student and grade; with no ordering, which of
            // several matching rows is returned is unspecified.
            return DbContext.StudentGrades.Where(g => g.StudentId == student).Where(g => g.GradeId == grade).FirstOrDefault();
        }
    }
}
