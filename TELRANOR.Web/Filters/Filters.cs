// ScoreController imports this namespace; the [Session] filter it uses is TELRANOR.Web.SessionAttribute.
namespace TELRANOR.Web.Filters
{
}
