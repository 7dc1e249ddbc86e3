/*
 * Uses an item whose scene path equals the area's UsableItem path. It grants any redeemable item,
 * removes the used one, shows the next view, and prunes the navigation history and other areas'
 * views.
 */
using System.Collections.Generic;
using System.Linq;
using Godot;
using lanraro.scripts.logic.mediators;
using lanraro.scripts.logic.types.item;
using lanraro.scripts.logic.types.navigation;

namespace lanraro.scripts.logic.usagestrategy
{
  public class RegularUsageStrategy : IUsageStrategy
  {
    public bool Action(InventoryDirector id, UsageArea area)
    {
      if (!ResourcePathsMatch(id, area)) return false;

      area.PlayParticlesEffect();
      
      RedeemItem(id, area.RedeemableItem);
      area.IsItemUsed = true;
      id.ActiveSlot.RemoveItem();
      id.NavigationDirector.ShowNextView(area);
      RemoveFromNavigationHistory(id, area.SuperViewToRemove);
      area.RemoveDeprecatedViews();
      area.UpdatePuzzlePreconditions();
      
      return true;
    }
    
    private static bool ResourcePathsMatch(InventoryDirector id, UsageArea area)
    {
      return area?.UsableItem.ResourcePath.Equals(id.ActiveSlot?.Item.Scene.ResourcePath) ?? false;
    }
    
    private static void RedeemItem(InventoryDirector id, ItemBase item)
    {
      if (item != null)
        id.AddItem(item);
    }

    private static void RemoveFromNavigationHistory(InventoryDirector id, NodePath path)
    {
      if (path.IsEmpty()) return;
    
      // Only the last name of the path is kept, so it matches history entries directly under the
      // navigation director.
      string modifiedPath = "/root/Level/NavigationDirector/" + path.GetName(path.GetNameCount() - 1);
      string[] history = id.NavigationDirector.NavigationHistory.ToArray();
      // ToArray lists the stack from top to bottom, so the filtered list is reversed before it is
      // pushed back; for history C, B, A with B removed, pushing A then C puts C on top again.
      id.NavigationDirector.NavigationHistory = new Stack<string>(
        history.Where(m => m != modifiedPath).Reverse()
      );
    }
  }
}
