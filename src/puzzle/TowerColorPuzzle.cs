using Godot;
using System.Collections.Generic;
using System.Linq;
using lanraro.scripts.autoload;
using lanraro.scripts.logic.mediators;
using lanraro.scripts.logic.types.navigation;

namespace lanraro.scripts.puzzle
{
    public class TowerColorPuzzle : PuzzleBase
    {
        [Export] public Color[] MainColors { get; set; } = new Color[4];
        /// <summary>
        /// Entries are indices into MainColors, so each must be 0 to 3.
        /// </summary>
        [Export] public int[] ColorsSequence { get; set; } = new int[16];
        [Export] public int[] ColorPositionSolution { get; set; } = new int[4];
        /// <summary>
        /// Height steps are 1, 0.75, 0.5 and 0.25, all exact in binary floating point, so the exact
        /// comparison in IsSolutionCorrect works.
        /// </summary>
        [Export] public float[] HeightScaleSolution { get; set; } = new float[4];
        [Export] private readonly AudioStreamSample digitalInput = new AudioStreamSample();
        private int[] CurrentColorPositions { get; set; }
        private float[] CurrentHeightScales { get; set; }
        private NavigationDirector Director { get; set; }
        public override PuzzleArea PuzzleArea { get; set; }

        /// <summary>
        /// Four towers, Container/Button1 to Button4, each step through the 16-entry ColorsSequence
        /// on every tap. The step sets the colour from MainColors[ColorsSequence[position]] and the
        /// height from the position's place within its group of four. The puzzle is solved when the
        /// mapped colour indices equal ColorPositionSolution and the heights equal
        /// HeightScaleSolution. Joining "SaveMe" lets LevelManager store positions and heights
        /// through Save, and Load redraws the towers from them.
        /// </summary>
        public override void _Ready()
        {
            AddToGroup("SaveMe");
            Director = GetNode<NavigationDirector>("/root/Level/NavigationDirector");
            // Tapping the Cancel rectangle calls CancelPuzzle.
            GetNode<ColorRect>("Cancel").Connect("gui_input", this, "CancelPuzzle");

            CurrentColorPositions = new int[4];
            CurrentHeightScales = new[] { 1f, 1f, 1f, 1f };

            for (var index = 0; index < 4; index++)
            {
                var buttonNo = (index + 1).ToString();

                var control = GetNode<Control>("Container/Button" + buttonNo);
                // The tower drawn for each button is that control's first child.
                var polygon = control.GetChild<Polygon2D>(0);
                // At this point every position is 0; as after a tap or a load, the colour comes
                // from MainColors[ColorsSequence[position]].
                polygon.Color = MainColors[ColorsSequence[CurrentColorPositions[index]]];

                // The bound polygon and index follow the input event argument, matching
                // SwitchTowerState's parameters.
                control.Connect("gui_input", this, "SwitchTowerState",
                    new Godot.Collections.Array { polygon, index });
            }
        }

        public void SwitchTowerState(InputEvent @event, Polygon2D polygon, int nr)
        {
            // Non-touch events and taps after solving change nothing, but the event is still
            // disposed.
            if (C.IsScreenTouched(@event) && !IsSolved)
            {
                GetNode<SoundPlayer>("/root/SoundPlayer").SetAndPlay(digitalInput);

                if (CurrentColorPositions[nr] < ColorsSequence.Length - 1)
                {
                    // Heights shrink by 0.25 within each group of four positions: from position 2,
                    // a tap gives position 3 at 0.25, and the next tap gives position 4 back at
                    // full height.
                    if ((CurrentColorPositions[nr] + 1) % 4 != 0)
                        polygon.Scale -= new Vector2(0, 0.25f);
                    else
                        polygon.Scale = new Vector2(1, 1);

                    CurrentColorPositions[nr] += 1;
                }
                else
                {
                    // Position 15 wraps to 0 at full height, so the cycle repeats every 16 taps.
                    CurrentColorPositions[nr] = 0;
                    polygon.Scale = new Vector2(1, 1);
                }

                // The stored copy lets Save and IsSolutionCorrect see the height without reading
                // the polygon.
                CurrentHeightScales[nr] = polygon.Scale.y;
                polygon.Color = MainColors[ColorsSequence[CurrentColorPositions[nr]]];

                if (IsSolutionCorrect()) SolvedAction();
            }

            @event.Dispose();
        }

        public override bool IsSolutionCorrect()
        {
            // Colour indices are compared, not positions, so any position with the same
            // ColorsSequence value also matches.
            return CurrentColorPositions.Select(i => ColorsSequence[i]).SequenceEqual(ColorPositionSolution) &&
                   CurrentHeightScales.SequenceEqual(HeightScaleSolution);
        }

        public override void SolvedAction()
        {
            if (IsSolved || PreConditions != 0) return;

            // The next view is shown before IsSolved is set; Conceal then hides the puzzle.
            Director.ShowNextView(PuzzleArea);
            IsSolved = true;
            Conceal();
        }

        public override void Load(Dictionary<string, object> dictionary)
        {
            base.Load(dictionary);
            CurrentColorPositions =
                Newtonsoft.Json.JsonConvert.DeserializeObject<int[]>(dictionary["CurrentColorPositions"].ToString());
            CurrentHeightScales =
                Newtonsoft.Json.JsonConvert.DeserializeObject<float[]>(dictionary["CurrentHeightScales"].ToString());

            for (var index = 0; index < 4; ++index)
            {
                var nr = (index + 1).ToString();
                var control = GetNode<Control>("Container/Button" + nr);
                var polygon = control.GetChild<Polygon2D>(0);
                polygon.Color = MainColors[ColorsSequence[CurrentColorPositions[index]]];
                // Only the height is restored; the width is always reset to 1.
                polygon.Scale = new Vector2(1, CurrentHeightScales[index]);
            }
        }

        public override Dictionary<string, object> Save()
        {
            var save = base.Save();
            // Each array is stored as a JSON string, which Load parses a second time.
            save.Add("CurrentColorPositions", Newtonsoft.Json.JsonConvert.SerializeObject(CurrentColorPositions));
            save.Add("CurrentHeightScales", Newtonsoft.Json.JsonConvert.SerializeObject(CurrentHeightScales));

            return save;
        }
    }
}
