/*
 * Lets the player cycle each box's fill through the exported Colors palette and counts the puzzle
 * as solved when the per-box palette indices in CurrentSolution match CorrectColors element by
 * element. _Ready resets every box to Colors[0] and wires each button's pressed signal to
 * UpdateSolution, passing the box node and its zero-based index. Save stores the index array as
 * JSON, and Load restores it and repaints the boxes, so the saved indices must still fit the
 * palette.
 */
using System.Linq;
using Godot;
using Newtonsoft.Json;
using lanraro.scripts.autoload;

namespace lanraro.scripts.puzzle
{
    public class BoxColorsPuzzle : LocalPuzzleBase
    {
        [Export]
        private readonly AudioStreamSample digitalInput = new AudioStreamSample();

        [Export]
        public Color[] Colors { get; set; } = new Color[] { };
        [Export]
        public virtual int[] CorrectColors { get; set; } = new int[4];
        public virtual int[] CurrentSolution { get; set; } = new int[4];

        protected virtual int ButtonCount { get; } = 4;
        protected virtual string ButtonName { get; } = "Box";

        public override void _Ready()
        {
            base._Ready();
            AddToGroup("SaveMe", false);

            // Node paths use a one-based number: with ButtonName "Box" and i = 0, the button is
            // "Box1Button" and its polygon is "Box1Button/Box1". Colors needs at least one entry
            // here.
            for (var i = 0; i < ButtonCount; i++)
            {
                var nr = (i + 1).ToString();
                var box = GetNodeOrNull<Polygon2D>(ButtonName + nr + "Button/" + ButtonName + nr);
                box.Color = Colors[0];
                CurrentSolution[i] = 0;
                // The bound array is appended to the signal's own arguments, so UpdateSolution
                // receives the polygon and the value of i from this pass.
                GetNodeOrNull<Button>(ButtonName + nr + "Button").Connect("pressed",
                    this,
                    nameof(UpdateSolution),
                    new Godot.Collections.Array { box, i });
            }
        }
        
        private void UpdateSolution(Polygon2D box, int nr)
        {
            // Presses after solving are ignored, so the boxes stay on the solved colors.
            if (IsSolved) return;
            GetNode<SoundPlayer>("/root/SoundPlayer").SetAndPlay(digitalInput);
            var colorIndex = CurrentSolution[nr];
            colorIndex += 1;
            // Advances one palette step and wraps: with three colors, index 2 becomes 3, which is
            // not below 3, so it goes back to 0.
            CurrentSolution[nr] = colorIndex < Colors.Length ? colorIndex : 0;
            box.Color = Colors[CurrentSolution[nr]];
            // SolvedAction checks IsSolved and PreConditions again, so a matching pattern does not
            // solve while PreConditions is nonzero.
            if (IsSolutionCorrect()) SolvedAction();
        }
        
        public override bool IsSolutionCorrect()
        {
            return CurrentSolution.SequenceEqual(CorrectColors);
        }

        public override void SolvedAction()
        {
            if (IsSolved || PreConditions != 0) return;
            IsSolved = true;
            NavigationDirector?.ShowNextView(PuzzleArea);
        }

        public override System.Collections.Generic.Dictionary<string, object> Save()
        {
            var dictionary = base.Save();
            // Stored as a JSON string such as "[1,0,2,3]", which Load parses back.
            dictionary.Add("CurrentSolution", JsonConvert.SerializeObject(CurrentSolution));
            return dictionary;
        }
        
        public override void Load(System.Collections.Generic.Dictionary<string, object> dictionary)
        {
            base.Load(dictionary);
            // ToString turns the loaded value back into text, which must be the JSON array that
            // Save wrote.
            CurrentSolution = JsonConvert.DeserializeObject<int[]>(dictionary["CurrentSolution"].ToString());
            for (var i = 0; i < ButtonCount; i++)
            {
                var nr = (i + 1).ToString();
                var box = GetNodeOrNull<Polygon2D>(ButtonName + nr + "Button/" + ButtonName + nr);
                box.Color = Colors[CurrentSolution[i]];
            }
        }
    }
}
