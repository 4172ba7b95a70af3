namespace TELRANOR.Model.Models
{
    // Mã loại thư viện (bảng TypeLibrarys)
    public enum TypeLibraryId
    {
        Video = 1,
        Image = 2,
        Audio = 3,
        Pdf = 4,
        /// <summary>
        /// Values 5 and 6 have no member here. Each value must equal a generated ID in
        /// TypeLibrarys.
        /// </summary>
        Document = 7
    }
}
