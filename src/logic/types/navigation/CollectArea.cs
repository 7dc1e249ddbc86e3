/*
 * Area that hands out an item and then adjusts other areas' view lists.
 * RemoveDeprecatedDestinations drops the first view of each listed area, and SyncWithOriginArea
 * trims the views of one linked area.
 */
using Godot;
using System.Collections.Generic;
using System.Linq;
using lanraro.scripts.logic.types.item;

namespace lanraro.scripts.logic.types.navigation
{
  public class CollectArea : ClickAreaBase
  {
    [Export] public ItemBase CollectableItem { get; set; }
    [Export] public List<NodePath> FirstViewRemovalAreas { get; set; } = new List<NodePath>();
    [Export] public NodePath AreaToSyncWith { get; set; } = new NodePath();
    [Export] public override List<NodePath> Views { get; set; } = new List<NodePath>();
    [Export] public override List<NodePath> ViewsToToggle { get; set; } = new List<NodePath>();
    [Export] public override AudioStreamSample SoundEffect { get; set; }

    public void RemoveDeprecatedDestinations()
    {
      foreach (NodePath areaPath in FirstViewRemovalAreas)
      {
        var areaViews = GetNode<ClickAreaBase>(areaPath).Views;
        // Skip(1) on an empty list gives an empty list, so repeated calls keep shrinking each list
        // until it is empty and never fail on it.
        GetNode<ClickAreaBase>(areaPath).Views = areaViews.Skip(1).ToList();
      }
    }

    public void SyncWithOriginArea()
    {
      if (AreaToSyncWith.IsEmpty()) return;
      var otherArea = GetNode<ClickAreaBase>(AreaToSyncWith);
      // An empty list has no view to keep.
      var lastToKeep = otherArea.Views?.LastOrDefault()?.ToString();
      var firstToKeep = Views?.FirstOrDefault()?.ToString();
      if (otherArea.Views != null)
        otherArea.Views = otherArea.Views.FindAll(p => p.ToString() == lastToKeep || p.ToString() == firstToKeep);
    }

    protected override void ConvertAllPathsToAbsolute()
    {
      base.ConvertAllPathsToAbsolute();
      FirstViewRemovalAreas = FirstViewRemovalAreas.ConvertAll(ConvertToRelative);
    }
  }
}
