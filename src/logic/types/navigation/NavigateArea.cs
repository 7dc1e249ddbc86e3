/*
 * Area that moves to another view. With AddBackButton set, its owner view is the grandparent and
 * its target views resolve directly under the navigation director rather than under the
 * grandparent's node.
 */
using System.Collections.Generic;
using Godot;

namespace lanraro.scripts.logic.types.navigation
{
  public class NavigateArea : ClickAreaBase
  {
    [Export] public bool AddBackButton { get; set; }
    [Export] public override List<NodePath> Views { get; set; } = new List<NodePath>();
    [Export] public override List<NodePath> ViewsToToggle { get; set; } = new List<NodePath>();
    [Export] public override AudioStreamSample SoundEffect { get; set; }

    public override CanvasItem GetOwnerView() =>
      !AddBackButton ? GetParent<CanvasItem>() : GetParent()?.GetParent<CanvasItem>();
    
    protected override void ConvertAllPathsToAbsolute()
    {
      // Unlike the base, this does not rewrite PreconditionPuzzle, so that path keeps its exported
      // form.
      Views = Views.ConvertAll(ConvertToAbsolute);
      ViewsToToggle = ViewsToToggle.ConvertAll(ConvertToRelative);
    }
    
    protected override NodePath ConvertToAbsolute(NodePath path)
    {
      var replacement = !AddBackButton 
        ? "/root/Level/NavigationDirector/" + GetParent().GetParent().Name + "/"
        : "/root/Level/NavigationDirector/";
      
      return new NodePath(replacement + path.GetName(path.GetNameCount() - 1));
    }
  }
}
