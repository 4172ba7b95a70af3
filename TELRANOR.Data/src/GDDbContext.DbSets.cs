/*
 * Declares one DbSet per entity so GDDbContext can query and track each model type, with EF
 * mapping each to the table named in the class's [Table] attribute. The database initializer is
 * switched off, so EF never creates or alters these tables; each set needs a matching table in the
 * embedded Schema.sql that EnsureDatabase runs. Lazy loading and proxy creation are off, so
 * entities come back as plain objects.
 */
using System.Data.Entity;
using TELRANOR.Model.Models;

namespace TELRANOR.Data
{
    public partial class GDDbContext
    {
        public DbSet<Employee> Employees { get; set; }
        public DbSet<ApplicationGroup> ApplicationGroups { get; set; }
        /// <summary>
        /// ApplicationRole extends IdentityRole, which the base Identity context already maps to
        /// AspNetRoles, so these rows live in that table.
        /// </summary>
        public DbSet<ApplicationRole> ApplicationRoles { get; set; }
        public DbSet<ApplicationRoleGroup> ApplicationRoleGroups { get; set; }
        public DbSet<ApplicationUserGroup> ApplicationUserGroups { get; set; }
        public DbSet<ApplicationGroupMenu> ApplicationGroupMenus { get; set; }
        public DbSet<MenuGroup> MenuGroups { get; set; }
        public DbSet<Menu> Menus { get; set; }
        public DbSet<Level> Levels { get; set; }
        public DbSet<UserGradeGroup> UserGradeGroups { get; set; }
        public DbSet<UserCourse> UserCourses { get; set; }
        public DbSet<UserGrade> UserGrades { get; set; }
        public DbSet<School> Schools { get; set; }
        public DbSet<GradeGroup> GradeGroups { get; set; }
        public DbSet<Course> Courses { get; set; }
        public DbSet<Scholastic> Scholastics { get; set; }
        public DbSet<Grade> Grades { get; set; }
        public DbSet<Province> Provinces { get; set; }
        public DbSet<District> Districts { get; set; }
        public DbSet<Ward> Wards { get; set; }
        public DbSet<TypeQuestion> TypeQuestions { get; set; }
        public DbSet<TypeScore> TypeScores { get; set; }
        public DbSet<LevelQuestion> LevelQuestions { get; set; }
        public DbSet<Student> Students { get; set; }
        public DbSet<StudentGrade> StudentGrades { get; set; }
        public DbSet<Score> Scores { get; set; }
        public DbSet<Topic> Topics { get; set; }
        public DbSet<Question> Questions { get; set; }
        public DbSet<Answer> Answers { get; set; }
        public DbSet<Exam> Exams { get; set; }
        public DbSet<ExamLevel> ExamLevels { get; set; }
        public DbSet<QuestionEssay> QuestionEssays { get; set; }
        public DbSet<Test> Tests { get; set; }
        public DbSet<ExamTest> ExamTests { get; set; }
        public DbSet<TestQuestion> TestQuestions { get; set; }
        public DbSet<TypeBook> TypeBooks { get; set; }
        public DbSet<TypeLessonPlan> TypeLessonPlans { get; set; }
        public DbSet<TypeLibrary> TypeLibraries { get; set; }
        /// <summary>
        /// File resolves to the model type because System.IO isn't imported here; adding that
        /// import would make the name ambiguous.
        /// </summary>
        public DbSet<File> Files { get; set; }
        public DbSet<FileBook> FileBooks { get; set; }
        public DbSet<FileLibrary> FileLibraries { get; set; }
        public DbSet<PuzzleSession> PuzzleSessions { get; set; }
        public DbSet<Puzzle> Puzzles { get; set; }
    }
}
