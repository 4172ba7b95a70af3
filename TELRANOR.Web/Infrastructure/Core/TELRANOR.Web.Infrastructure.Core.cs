// QuestionController and LessonController import this namespace; nothing they use lives in it.
namespace TELRANOR.Web.Infrastructure.Core
{
}
