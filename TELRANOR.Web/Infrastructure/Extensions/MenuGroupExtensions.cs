using TELRANOR.Model.Models;
using TELRANOR.Web.Models;

namespace TELRANOR.Web.Infrastructure.Extensions
{
    public static class MenuGroupExtensions
    {
        /// <summary>
        /// Copies only ID and Name; the view model's Active flag is left out.
        /// </summary>
        public static void UpdateMenuGroup(this MenuGroup menuGroup, MenuGroupViewModel menuGroupVm)
        {
            menuGroup.ID = menuGroupVm.ID;
            menuGroup.Name = menuGroupVm.Name;
        }
    }
}
