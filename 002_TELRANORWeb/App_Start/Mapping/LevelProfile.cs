using AutoMapper;
using TELRANOR.Model.Models;
using TELRANOR.Web.Models;

namespace TELRANOR.Web.Mapping
{
    public class LevelProfile : Profile
    {
        public LevelProfile()
        {
            CreateMap<Level, LevelViewModel>();
        }
    }
}
