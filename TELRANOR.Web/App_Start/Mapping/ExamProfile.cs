using AutoMapper;
using TELRANOR.Model.Models;
using TELRANOR.Web.Models;

namespace TELRANOR.Web.Mapping
{
    public class ExamProfile : Profile
    {
        public ExamProfile()
        {
            CreateMap<Exam, ExamViewModel>();
            CreateMap<ExamLevel, ExamLevelViewModel>();
            CreateMap<Test, TestViewModel>();
            CreateMap<QuestionEssay, QuestionEssay>();
        }
    }
}
