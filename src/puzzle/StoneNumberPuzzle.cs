/*
 * A four-digit combination puzzle. Buttons Letter1 to Letter4 each show a digit starting at 0, and
 * every press adds one, wrapping from 9 back to 0. After each press the four digits are compared
 * in order with CorrectSolution, and a match solves the puzzle. Joining "SaveMe" lets LevelManager
 * store the digits through Save and put them back on the buttons through Load.
 */
using Godot;
using System.Collections.Generic;
using System.Linq;
using lanraro.scripts.autoload;

namespace lanraro.scripts.puzzle
{
    public class StoneNumberPuzzle : LocalPuzzleBase
    {
        /// <summary>
        /// Needs exactly four entries from 0 to 9; any other length or value can never match.
        /// </summary>
        [Export] public int[] CorrectSolution { get; set; } = new int[SwitchCount];
        [Export] private readonly AudioStreamSample inputSound = new AudioStreamSample();
        private int[] CurrentSolution { get; set; } = new int[SwitchCount];
        private const int SwitchCount = 4;

        public override void _Ready()
        {
            base._Ready();
            AddToGroup("SaveMe");

            for (var index = 0; index < SwitchCount; index++)
            {
                var nr = (index + 1).ToString();

                var letterButton = GetNodeOrNull<Button>("Letter" + nr);
                letterButton.Text = "0";
                CurrentSolution[index] = 0;

                // The bound button and index follow the signal's own arguments, matching
                // UpdateSolution's parameters.
                letterButton.Connect("pressed", this, "UpdateSolution", new Godot.Collections.Array { letterButton, index });
            }
        }

        private void UpdateSolution(Button letterButton, int nr)
        {
            if (IsSolved) return;

            GetNode<SoundPlayer>("/root/SoundPlayer").SetAndPlay(inputSound);

            // The digit is read back from the button text, e.g. "9" becomes 10 and is then shown
            // as 0.
            var value = int.Parse(letterButton.Text);
            ++value;
            var clipped = value < 10 ? value : 0;

            CurrentSolution[nr] = clipped;
            letterButton.Text = clipped.ToString();

            if (IsSolutionCorrect()) SolvedAction();
        }

        public override bool IsSolutionCorrect()
        {
            return CurrentSolution.SequenceEqual(CorrectSolution);
        }

        public override void SolvedAction()
        {
            // A match is ignored while PreConditions is non-zero.
            if (IsSolved || PreConditions != 0) return;

            IsSolved = true;
            NavigationDirector?.ShowNextView(PuzzleArea);
        }

        public override void Load(Dictionary<string, object> dictionary)
        {
            base.Load(dictionary);

            // Save stores the array as a JSON string inside the dictionary, so it is parsed a
            // second time here.
            CurrentSolution =
                Newtonsoft.Json.JsonConvert.DeserializeObject<int[]>(dictionary["CurrentSolution"].ToString());

            for (var index = 0; index < SwitchCount; index++)
            {
                var nr = (index + 1).ToString();
                var letterButton = GetNodeOrNull<Button>("Letter" + nr);
                letterButton.Text = CurrentSolution[index].ToString();
            }
        }

        public override Dictionary<string, object> Save()
        {
            var save = base.Save();
            save.Add("CurrentSolution", Newtonsoft.Json.JsonConvert.SerializeObject(CurrentSolution));

            return save;
        }
    }
}
