namespace TELRANOR.Service
{
    public interface IScoreService
    {
    }

    public class ScoreService : IScoreService
    {
    }
}
