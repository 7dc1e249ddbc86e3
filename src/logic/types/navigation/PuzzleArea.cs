/*
 * Area that opens a puzzle, either a global one under the Puzzles node or a local one under this
 * area's view, and gives a local puzzle a back reference to this area.
 */
using System.Collections.Generic;
using Godot;
using lanraro.scripts.puzzle;

namespace lanraro.scripts.logic.types.navigation
{
  public class PuzzleArea : ClickAreaBase
  {
    [Export] public NodePath PuzzlePath { get; set; } = new NodePath();
    [Export] public override List<NodePath> Views { get; set; } = new List<NodePath>();
    [Export] public override List<NodePath> ViewsToToggle { get; set; } = new List<NodePath>();
    [Export] public override AudioStreamSample SoundEffect { get; set; }
    [Export] public bool IsLocalPuzzle { get; set; }

    public override void _Ready()
    {
      base._Ready();
      // base._Ready has already rewritten PuzzlePath, so this lookup uses the absolute form; a
      // missing node is simply skipped.
      if (!IsLocalPuzzle || PuzzlePath.IsEmpty()) return;
      var puzzle = GetNodeOrNull<LocalPuzzleBase>(PuzzlePath);
      if (puzzle != null) puzzle.PuzzleArea = this;
    }

    protected override void ConvertAllPathsToAbsolute()
    {
      base.ConvertAllPathsToAbsolute();

      // A global puzzle resolves by its last name under Puzzles, and a local one under the
      // director node named after this area's grandparent.
      if (!IsLocalPuzzle && !PuzzlePath.IsEmpty())
        PuzzlePath = ("/root/Level/Puzzles/" + PuzzlePath?.GetName(PuzzlePath.GetNameCount() - 1));
      else if (IsLocalPuzzle && !PuzzlePath.IsEmpty())
        PuzzlePath = ("/root/Level/NavigationDirector/" + GetParent().GetParent().Name + "/" + PuzzlePath?.GetName(PuzzlePath.GetNameCount() - 1));
    }
  }
}
