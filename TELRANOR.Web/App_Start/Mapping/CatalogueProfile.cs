using AutoMapper;
using TELRANOR.Model.Models;
using TELRANOR.Web.Models;

namespace TELRANOR.Web.Mapping
{
    public class CatalogueProfile : Profile
    {
        public CatalogueProfile()
        {
            CreateMap<Province, ProvinceViewModel>();
            CreateMap<District, DistrictViewModel>();
            CreateMap<Ward, WardViewModel>();
            CreateMap<Scholastic, ScholasticViewModel>();
            CreateMap<Level, LevelViewModel>();
            CreateMap<TypeQuestion, TypeQuestionViewModel>();
            CreateMap<TypeScore, TypeScoreViewModel>();
            CreateMap<LevelQuestion, LevelQuestionViewModel>();
        }
    }
}
