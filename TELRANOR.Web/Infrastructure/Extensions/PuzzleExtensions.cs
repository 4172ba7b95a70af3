using TELRANOR.Model.Models;
using TELRANOR.Web.Models;

namespace TELRANOR.Web.Infrastructure.Extensions
{
    public static class PuzzleExtensions
    {
        /// <summary>
        /// ID is not copied, so the puzzle keeps its own key.
        /// </summary>
        public static void UpdatePuzzle(this Puzzle puzzle, PuzzleViewModel puzzleVm)
        {
            puzzle.Suggest = puzzleVm.Suggest;
            puzzle.Answer = puzzleVm.Answer;
            puzzle.SessionID = puzzleVm.SessionID;
        }
    }
}
