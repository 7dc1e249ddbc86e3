/*
 * Reuses BoxColorsPuzzle with five buttons and the name "Triangle", so both colour arrays hold
 * five entries.
 */
using Godot;

namespace lanraro.scripts.puzzle
{
    public class TriangleColorsPuzzle : BoxColorsPuzzle
    {
        [Export] public override int[] CorrectColors { get; set; } = new int[5];
        public override int[] CurrentSolution { get; set; } = new int[5];
        protected override int ButtonCount { get; } = 5;
        protected override string ButtonName { get; } = "Triangle";
    }
}
