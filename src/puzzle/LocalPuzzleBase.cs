/*
 * Base for puzzles embedded in a view. On ready it looks up the level's NavigationDirector, and it
 * keeps the solved flag, the precondition count and the owning PuzzleArea, which subclasses check
 * in SolvedAction. Save writes these together with the node path and visibility, and Load reads
 * the same keys back and resolves PuzzleArea from its stored path.
 */
using Godot;
using lanraro.scripts.autoload;
using lanraro.scripts.logic;
using lanraro.scripts.logic.mediators;
using lanraro.scripts.logic.types.navigation;

namespace lanraro.scripts.puzzle
{
    public abstract class LocalPuzzleBase : Control, IPersist, IPuzzle
    {
        [Export]
        public int PreConditions { get; set; }
        
        public PuzzleArea PuzzleArea { get; set; }
        protected NavigationDirector NavigationDirector { get; set; }
        public bool IsSolved { get; set; }

        public override void _Ready()
        {
            // GetNodeOrNull leaves this null when the level has no node at that path.
            NavigationDirector = GetNodeOrNull<NavigationDirector>("/root/Level/NavigationDirector/");
        }

        public virtual void Load(System.Collections.Generic.Dictionary<string, object> dictionary)
        {
            // Keys must match those written by Save; a missing key throws KeyNotFoundException,
            // and the bool casts need boxed bools.
            IsSolved = (bool)dictionary["IsSolved"];
            Visible = (bool)dictionary["Visible"];
            PreConditions = System.Convert.ToInt32(dictionary["PreConditions"]);
            PuzzleArea = GetNodeOrNull<PuzzleArea>(dictionary["PuzzleArea"] as string);
        }

        public virtual System.Collections.Generic.Dictionary<string, object> Save()
        {
            return new System.Collections.Generic.Dictionary<string, object>
            {
                {"GetPath", GetPath().ToString()},
                {"IsSolved", IsSolved},
                {"PreConditions", PreConditions},
                {"Visible", Visible},
                {"PuzzleArea", PuzzleArea?.GetPath().ToString()}
            };
        }

        public abstract bool IsSolutionCorrect();
        public abstract void SolvedAction();
    }
}
