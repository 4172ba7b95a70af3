namespace TELRANOR.Web.Models.System
{
    /// <summary>One row of a zip's folder tree: a level-1 folder, a level-2 folder or a file (the other two empty).</summary>
    public class FileData
    {
        public string FolderNameLevel1 { get; set; }

        public string FolderNameLevel2 { get; set; }

        public string FileName { get; set; }
    }
}
