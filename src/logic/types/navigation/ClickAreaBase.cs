/*
 * Base for clickable areas. When ready, an area sends its GUI input to the navigation director,
 * joins the SaveMe group and rewrites its stored paths to fit a fixed level layout. Views holds
 * the views the area leads to, and the first one counts as the top view. Save writes the node path
 * and Views, but Load reads back only Views.
 */
using System.Collections.Generic;
using Godot;
using lanraro.scripts.logic.mediators;
using lanraro.scripts.puzzle;
using System.Linq;
using Newtonsoft.Json;

namespace lanraro.scripts.logic.types.navigation
{
  public abstract class ClickAreaBase : Control, IPersist
  {
    [Export] public NodePath PreconditionPuzzle { get; set; }

    public override void _Ready()
    {
      NavigationDirector nd = GetNodeOrNull<NavigationDirector>("/root/Level/NavigationDirector/");
      if (nd != null)
        Connect("gui_input", nd, "OnClickAreaInput", new Godot.Collections.Array { this });
      AddToGroup("SaveMe");
      ConvertAllPathsToAbsolute();
    }

    public CanvasItem GetTopView() => Views.Count > 0 ? GetNode<CanvasItem>(Views[0]) : null;
    public NodePath GetTopViewPath() => Views.Count > 0 ? Views[0] : null;

    protected NodePath ConvertToRelative(NodePath path) => GetPathTo(GetNode(path));

    public void ToggleViews() => ViewsToToggle.Select(GetNode<CanvasItem>)
      .ToList()
      .ForEach(m => m.Visible = !m.Visible);

    public virtual CanvasItem GetOwnerView() => GetParent<CanvasItem>();

    protected virtual void ConvertAllPathsToAbsolute()
    {
      Views = Views.ConvertAll(ConvertToAbsolute);
      // Toggled views are made relative to this node instead, because ToggleViews looks them up
      // with GetNode from here.
      ViewsToToggle = ViewsToToggle.ConvertAll(ConvertToRelative);

      if (PreconditionPuzzle != null)
      {
        // A global puzzle is found under the level's Puzzles node by its last name; a local one is
        // found under the director child named after its parent.
        if (GetNode<IPuzzle>(PreconditionPuzzle) is PuzzleBase)
          PreconditionPuzzle = ("/root/Level/Puzzles/" + PreconditionPuzzle.GetName(PreconditionPuzzle.GetNameCount() - 1));
        else if(GetNode<IPuzzle>(PreconditionPuzzle) is LocalPuzzleBase lp)
          PreconditionPuzzle = ("/root/Level/NavigationDirector/" + lp.GetParent().Name + "/" +  PreconditionPuzzle?.GetName(PreconditionPuzzle.GetNameCount() - 1));
      }
    }

    /// <summary>
    /// Keeps only the path's last name and places it under the director node named after this
    /// area's grandparent; for example, ../Room/Shelf with grandparent Hall becomes
    /// /root/Level/NavigationDirector/Hall/Shelf.
    /// </summary>
    protected virtual NodePath ConvertToAbsolute(NodePath path)
    {
      return new NodePath(
        "/root/Level/NavigationDirector/"
        + GetParent().GetParent().Name + "/"
        + path.GetName(path.GetNameCount() - 1)
      );
    }

    public void UpdatePuzzlePreconditions()
    {
      if (PreconditionPuzzle == null) return;
      // Each call lowers the linked puzzle's precondition count by one, so a repeated call lowers
      // it again.
      GetNode<IPuzzle>(PreconditionPuzzle).PreConditions--;
    }

    public virtual Dictionary<string, object> Save()
    {
      return new Dictionary<string, object>
      {
        { "GetPath", GetPath().ToString() },
        { "Views", Views.Select(p => p.ToString()).ToArray() },
      };
    }

    public virtual void Load(Dictionary<string, object> dictionary)
    {
      var viewsDeserialized =
        JsonConvert.DeserializeObject<string[]>(dictionary["Views"].ToString());
      Views = viewsDeserialized.Select(p => new NodePath(p)).ToList();
    }
    
    public abstract List<NodePath> Views { get; set; }
    public abstract List<NodePath> ViewsToToggle { get; set; }
    public abstract AudioStreamSample SoundEffect { get; set; }
  }
}
