using Microsoft.AspNet.Identity.EntityFramework;

namespace TELRANOR.Model.Models
{
    // Bảng AspNetRoles (Identity), thêm mô tả quyền
    public class ApplicationRole : IdentityRole
    {
        /// <summary>
        /// Stored as an extra nullable column beside the Identity role fields.
        /// </summary>
        public string Description { get; set; }
    }
}
