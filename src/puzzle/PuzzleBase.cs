/*
 * Base for overlay puzzles opened from a PuzzleArea. Reveal plays the open sound, records the area
 * and shows the control. Conceal forgets the area and hides the control. CancelPuzzle hides it
 * with the close sound but keeps the area. Solved state, preconditions, visibility and the area's
 * path are saved and read back under the same keys, and subclasses supply the solution check and
 * the solved action.
 */
using Godot;
using lanraro.scripts.autoload;
using lanraro.scripts.logic;
using lanraro.scripts.logic.types.navigation;

namespace lanraro.scripts.puzzle
{
    public abstract class PuzzleBase : Control, IPersist, IPuzzle
    {
        [Export] 
        private readonly AudioStreamSample _openSound = new AudioStreamSample();
        [Export] 
        private readonly AudioStreamSample _closeSound = new AudioStreamSample();

        [Export]
        public int PreConditions { get; set; }
        /// <summary>
        /// Declared abstract, so each subclass provides the storage that Reveal, Conceal, Load and
        /// Save go through.
        /// </summary>
        public abstract PuzzleArea PuzzleArea { get; set; }
        public bool IsSolved { get; set; }

        public abstract bool IsSolutionCorrect();
        public abstract void SolvedAction();
        public virtual void Load(System.Collections.Generic.Dictionary<string, object> dictionary)
        {
            IsSolved = (bool)dictionary["IsSolved"];
            PreConditions = System.Convert.ToInt32(dictionary["PreConditions"]);
            // GetNodeOrNull returns null when no node exists at the stored path, leaving the
            // puzzle without an area.
            PuzzleArea = GetNodeOrNull<PuzzleArea>(dictionary["PuzzleArea"] as string);
            Visible = (bool)dictionary["Visible"];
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

        public void Reveal(PuzzleArea puzzleArea)
        {
            GetNode<SoundPlayer>("/root/SoundPlayer").SetAndPlay(_openSound);
            PuzzleArea = puzzleArea;
            Visible = true;
        }

        protected void Conceal()
        {
            PuzzleArea = null;
            Visible = false;
        }

        public void CancelPuzzle(InputEvent inputEvent)
        {
            if (C.IsScreenTouched(inputEvent))
            {
                GetNode<SoundPlayer>("/root/SoundPlayer").SetAndPlay(_closeSound);
                // Only visibility changes here, so PuzzleArea and any entered state remain until
                // the next Reveal.
                Visible = false;
            }
            inputEvent.Dispose();
        }
    }
}
