/*
 * Records presses on four holes, but only while the inventory's active item comes from the
 * exported UsableTool scene. Each accepted press reveals that hole's sprite and appends the hole
 * index in press order. After the fourth press, the sequence is compared with 0,1,2,3. A match
 * goes to SolvedAction. Any other sequence clears the record and hides all four sprites, so the
 * player starts over. The partial sequence is not part of the saved state, which comes from the
 * base class.
 */
using System.Collections.Generic;
using System.Linq;
using Godot;
using lanraro.scripts.autoload;
using lanraro.scripts.logic.types.navigation;

namespace lanraro.scripts.puzzle
{
    public class CorrectOrderPuzzle : LocalPuzzleBase
    {
        [Export]
        private PackedScene UsableTool { get; set; }
        [Export]
        private readonly AudioStreamSample inputSound = new AudioStreamSample();
        
        /// <summary>
        /// Expected order is Hole1, Hole2, Hole3, Hole4, which are indices 0 to 3.
        /// </summary>
        private int[] Solution { get; } = { 0, 1, 2, 3 };
        private readonly List<int> _currentSolution = new List<int>();

        public override void _Ready()
        {
            base._Ready();
            AddToGroup("SaveMe", false);
            for (var i = 0; i < 4; i++)
            {
                var nr = (i + 1).ToString();
                var button = GetNodeOrNull<TextureButton>("Hole" + nr);
                button.Connect("pressed",
                    this,
                    nameof(AddToSolution),
                    new Godot.Collections.Array { button, i });
            }
        }

        private void AddToSolution(TextureButton button, int nr)
        {
            var activeSlot = NavigationDirector?.InventoryDirector.ActiveSlot;
            // Resource paths are compared, so any instance of the same scene counts. With no
            // active slot or no item, the left side is null and the check is false.
            var correctToolIsUsed = activeSlot?.Item?.Scene?.ResourcePath == UsableTool.ResourcePath;
            if (IsSolved || !correctToolIsUsed) return;
            var sprite = button.GetChild<Sprite>(0);
            sprite.Visible = true;
            GetNode<SoundPlayer>("/root/SoundPlayer").SetAndPlay(inputSound);
            
            // Pressing the same hole twice adds its index twice. For example, 0,0,1,2 fills the
            // four slots and then fails the comparison.
            _currentSolution.Add(nr);
            if (_currentSolution.Count == 4)
            {
                if (IsSolutionCorrect())
                {
                    SolvedAction();
                }
                else
                {
                    // Clearing the list and the sprites together keeps the visible holes in step
                    // with the recorded sequence.
                    _currentSolution.Clear();
                    for (var i = 0; i < 4; i++)
                    {
                        var holeNr = (i + 1).ToString();
                        var hole = GetNodeOrNull<TextureButton>("Hole" + holeNr);
                        hole.GetChild<Sprite>(0).Visible = false;
                    }
                }
            }
        }
        
        public override bool IsSolutionCorrect()
        {
            return _currentSolution.SequenceEqual(Solution.ToList());
        }

        public override void SolvedAction()
        {
            if (IsSolved || PreConditions != 0) return;
            IsSolved = true;
            Visible = false;
            NavigationDirector.ShowNextView(PuzzleArea);
        }
    }
}
