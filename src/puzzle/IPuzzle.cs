/*
 * Puzzle contract: check the solution, act once solved, and track solved state and preconditions.
 */
namespace lanraro.scripts.puzzle
{
    public interface IPuzzle
    {
        void SolvedAction();
        bool IsSolutionCorrect();
        bool IsSolved { get; set; }
        int PreConditions { get; set; }
    }
}
