namespace TELRANOR.Web.Common
{
    /// <summary>Tiêu đề của bảng điểm khi in: đơn vị quản lý, trường, môn học, lớp.</summary>
    public class TitleScore
    {
        public string ManageBy { get; set; }

        public string School { get; set; }

        public string Course { get; set; }

        public string Grade { get; set; }
    }
}
