namespace TELRANOR.Common
{
    /// <summary>Shared names of the web app. LessonController imports this namespace; it calls nothing from it yet.</summary>
    public static class CommonConstants
    {
    }
}
