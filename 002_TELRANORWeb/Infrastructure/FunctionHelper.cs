namespace TELRANOR.Web
{
    public static partial class FunctionHelper
    {
        /// <summary>Thư mục lưu tập tin tải về trên máy; khi không tồn tại thì dùng thư mục Documents.</summary>
        public static string folderSave = "";
    }
}
