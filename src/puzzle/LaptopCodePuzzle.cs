/*
 * Shows SwitchCount letter buttons whose text steps through the characters of _lettersToSwitch on
 * each accepted gui_input event. Each step also writes the new character into _enteredSolution at
 * that button's position, and the puzzle is solved once that string equals _correctSolution.
 * _Ready colors each letter from _charColors and wires the Cancel rect to CancelPuzzle. Solving
 * updates the area's preconditions, plays a sound, asks the director for the next view and
 * conceals the puzzle. Load writes the saved entry's characters back onto the buttons.
 */
using System.Text;
using Godot;
using lanraro.scripts.autoload;
using lanraro.scripts.logic.mediators;
using lanraro.scripts.logic.types.navigation;

namespace lanraro.scripts.puzzle
{
    public class LaptopCodePuzzle : PuzzleBase
    {
        [Export]
        private readonly AudioStreamSample _inputSound;
        [Export]
        private readonly AudioStreamSample _solvedSound;
        [Export]
        private readonly string _correctSolution;
        [Export]
        private readonly string _lettersToSwitch;
        [Export]
        private string _enteredSolution;
        [Export]
        private Color _pressedColor;
        [Export] 
        private readonly Godot.Collections.Array<Color> _charColors;

        private NavigationDirector Director { get; set; }
        public override PuzzleArea PuzzleArea { get; set; }
        [Export]
        private int SwitchCount { get; set; }

        public override void _Ready()
        {
            AddToGroup("SaveMe", false);
            Director = GetNode<NavigationDirector>("/root/Level/NavigationDirector");
            GetNode<ColorRect>("Cancel").Connect("gui_input", this, nameof(CancelPuzzle));

            // _enteredSolution and _charColors both need at least SwitchCount entries, since
            // position i indexes each of them.
            for (var i = 0; i < SwitchCount; i++)
            {
                var letter = GetNode<Button>("Container/Letter" + (i + 1));
                letter.Connect("gui_input", this, nameof(SwitchLetter), new Godot.Collections.Array { i, letter });
                letter.Set("custom_colors/font_color", _charColors[i]);
                letter.Set("custom_colors/font_color_pressed", _pressedColor);
            }
        }

        /// <summary>
        /// gui_input passes the event first, followed by the bound position and button.
        /// </summary>
        private void SwitchLetter(InputEvent e, int posInLetters, Button letter)
        {
            if (C.IsScreenTouched(e) && !IsSolved)
            {
                GetNode<SoundPlayer>("/root/SoundPlayer").SetAndPlay(_inputSound);
                // The next letter, or the first after the last; e.g. "ABC" at "B" moves to "C".
                var indexOfNextSymbol = _lettersToSwitch.IndexOf(letter.Text, System.StringComparison.Ordinal) + 1;
                // If the text is not in _lettersToSwitch, IndexOf gives -1 and adding 1 gives 0,
                // so the letter restarts at the first character.
                if (indexOfNextSymbol < _lettersToSwitch.Length)
                    letter.Text = _lettersToSwitch[indexOfNextSymbol].ToString();
                else
                    letter.Text = _lettersToSwitch[0].ToString();
                // Strings are immutable, so the entered code is rebuilt with one character
                // replaced. For example, "ABCD" with position 2 set to "X" becomes "ABXD".
                // char.Parse works because the text was just set to a single character.
                StringBuilder sb = new StringBuilder(_enteredSolution);
                sb[posInLetters] = char.Parse(letter.Text);
                _enteredSolution = sb.ToString();
                if (IsSolutionCorrect()) SolvedAction();
            }
            // The event is disposed whether or not it was acted on.
            e.Dispose();
        }

        public override bool IsSolutionCorrect()
        {
            return _enteredSolution == _correctSolution;
        }

        public override void SolvedAction()
        {
            if (IsSolved || PreConditions != 0) return;
            // PuzzleArea is used before Conceal clears it to null, so this order must hold.
            // IsSolved is set only after the next view has been requested.
            PuzzleArea.UpdatePuzzlePreconditions();
            GetNode<SoundPlayer>("/root/SoundPlayer").SetAndPlay(_solvedSound);
            Director.ShowNextView(PuzzleArea);
            IsSolved = true;
            Conceal();
        }
        
        public override System.Collections.Generic.Dictionary<string, object> Save()
        {
            var dictionary = base.Save();
            dictionary.Add("_enteredSolution", _enteredSolution);
            return dictionary;
        }
        
        public override void Load(System.Collections.Generic.Dictionary<string, object> dictionary)
        {
            base.Load(dictionary);
            _enteredSolution = dictionary["_enteredSolution"] as string;
            for (var i = 0; i < SwitchCount; i++)
            {
                var letter = GetNode<Button>("Container/Letter" + (i + 1));
                // Each button takes the character at its own position, so the saved string must be
                // at least SwitchCount long.
                letter.Text = _enteredSolution.ToCharArray().GetValue(i).ToString();
            }
        }
    }
}
