using AutoMapper;
using TELRANOR.Model.Models;
using TELRANOR.Web.Models;

namespace TELRANOR.Web.Mapping
{
    public class StudentProfile : Profile
    {
        public StudentProfile()
        {
            CreateMap<Student, StudentViewModel>();
            CreateMap<StudentGrade, StudentGradeViewModel>();
            CreateMap<Score, ScoreViewModel>();
        }
    }
}
