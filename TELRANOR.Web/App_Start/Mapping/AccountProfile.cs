using AutoMapper;
using TELRANOR.Model.Models;
using TELRANOR.Web.Models;

namespace TELRANOR.Web.Mapping
{
    public class AccountProfile : Profile
    {
        public AccountProfile()
        {
            CreateMap<GradeGroup, GradeGroupViewModel>();
            CreateMap<Course, CourseViewModel>();
            CreateMap<Grade, GradeViewModel>();
            CreateMap<Menu, MenuViewModel>();
            CreateMap<MenuGroup, MenuGroupViewModel>();
        }
    }
}
