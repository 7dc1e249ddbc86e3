/*
 * Runs a numeric keypad. The digit buttons Nr0 to Nr9 append their digit to both _enteredSolution
 * and the Code label until SolutionLength digits are entered. Clear removes the last digit from
 * both, and Enter compares the entry with CorrectSolution. A wrong entry plays the locked sound
 * and keeps the digits. A right entry goes through SolvedAction, which updates the area's
 * preconditions, shows the next view and conceals the pad. The background rect and the Cancel
 * button both close the pad through CancelPuzzle. Beyond the base state, only the entered digits
 * are saved.
 */
using Godot;
using lanraro.scripts.autoload;
using lanraro.scripts.logic.mediators;
using lanraro.scripts.logic.types.navigation;

namespace lanraro.scripts.puzzle
{
    public class NumPadPuzzle : PuzzleBase
    {
        [Export]
        private readonly AudioStreamSample _inputSound = new AudioStreamSample();
        [Export]
        private readonly AudioStreamSample _lockedSound = new AudioStreamSample();
        [Export]
        private readonly AudioStreamSample _solvedSound = new AudioStreamSample();
        [Export] 
        public int SolutionLength { get; set; } = 4;
        [Export(PropertyHint.PlaceholderText, "????")]
        public string CorrectSolution { get; set; } = "";

        private string _enteredSolution = "";

        public override PuzzleArea PuzzleArea { get; set; }
        private NavigationDirector Director { get; set; }
        private Label Input { get; set; }
        
        public override void _Ready()
        {
            AddToGroup("SaveMe", false);
            Director = GetNode<NavigationDirector>("/root/Level/NavigationDirector");
            Input = GetNode<Label>("Code");

            for (var i = 0; i < 10; i++)
            {
                var button = GetNode<Button>("Nr" + i);
                // The digit is bound as a string so SetEnteredSolution can append it directly;
                // pressing Nr7 appends "7".
                button.Connect("gui_input", this, nameof(SetEnteredSolution), new Godot.Collections.Array { i.ToString() });

            }

            GetNode<ColorRect>("ColorRect").Connect("gui_input", this, nameof(CancelPuzzle));
            GetNode<Button>("Cancel").Connect("gui_input", this, nameof(CancelPuzzle));
            GetNode<Button>("Clear").Connect("gui_input", this, nameof(Clear));
            GetNode<Button>("Enter").Connect("gui_input", this, nameof(CheckSolution));
        }

        private void Clear(InputEvent e)
        {
            // The length guard keeps Remove from being called with index -1 on an empty entry.
            if (C.IsScreenTouched(e) && _enteredSolution.Length > 0)
            {
                GetNode<SoundPlayer>("/root/SoundPlayer").SetAndPlay(_inputSound);
                _enteredSolution = _enteredSolution.Remove(_enteredSolution.Length - 1, 1);
                // The label is trimmed in step with the string, which relies on its text mirroring
                // _enteredSolution; the append and Load paths keep it that way.
                Input.Text = Input.Text.Remove(Input.Text.Length - 1, 1);
            }
            e.Dispose();
        }
        
        public void SetEnteredSolution(InputEvent e, string value)
        {
            // Digits beyond SolutionLength are dropped; with the default of 4, pressing 1,2,3,4,5
            // leaves "1234".
            if (_enteredSolution.Length < SolutionLength && C.IsScreenTouched(e))
            {
                GetNode<SoundPlayer>("/root/SoundPlayer").SetAndPlay(_inputSound);
                _enteredSolution += value;
                Input.Text += value;
            }

            e.Dispose();
        }
        
        public void CheckSolution(InputEvent e)
        {
            if (C.IsScreenTouched(e) && !IsSolved)
            {
                // The whole string is compared exactly, so "123" does not match "1234".
                if (IsSolutionCorrect())
                {
                    SolvedAction();
                }
                else
                {
                    GetNode<SoundPlayer>("/root/SoundPlayer").SetAndPlay(_lockedSound);
                }
            }
            e.Dispose();
        }

        public override bool IsSolutionCorrect()
        {
            return _enteredSolution == CorrectSolution;
        }

        public override void SolvedAction()
        {
            // With PreConditions nonzero this returns at once, so a correct code plays neither the
            // solved sound nor the locked sound and stays on the pad.
            if (IsSolved || PreConditions != 0) return;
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
            // The label is rebuilt from the saved string so later Clear calls trim both in step.
            Input.Text = _enteredSolution;
        }
    }
}
