// LessonController imports this namespace; it calls nothing from it.
namespace TELRANOR.Common
{
}
