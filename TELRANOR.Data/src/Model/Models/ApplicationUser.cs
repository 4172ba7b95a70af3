using Microsoft.AspNet.Identity.EntityFramework;

namespace TELRANOR.Model.Models
{
    // Bảng AspNetUsers (Identity), thêm nhân viên và cấp độ của tài khoản
    public class ApplicationUser : IdentityUser
    {
        /// <summary>
        /// Non-nullable ints, so an unset value is stored as 0.
        /// </summary>
        public int EmployeeId { get; set; }

        public int LevelId { get; set; }
    }
}
