/*
 * Uses an item that may stay in the inventory. On a match it grants any redeemable item, removes
 * the used item unless IsKeptAfterUsage is set, shows the next view and lowers puzzle
 * preconditions.
 */
using System;
using lanraro.scripts.logic.mediators;
using lanraro.scripts.logic.types.item;
using lanraro.scripts.logic.types.navigation;

namespace lanraro.scripts.logic.usagestrategy
{
  public class ReusableUsageStrategy : IUsageStrategy
  {
    public bool Action(InventoryDirector id, UsageArea area)
    {
      if (!ResourcePathsMatch(id, area))
        return ((ReusableItem)id.ActiveSlot.Item).LongUsage;

      TryRedeemItem(id, area.RedeemableItem);
      
      if (id.ActiveSlot.Item is not ReusableItem { IsKeptAfterUsage: true })
        id.ActiveSlot.RemoveItem();

      id.NavigationDirector.ShowNextView(area);
      area.UpdatePuzzlePreconditions();
      
      return true;
    }

    private static bool ResourcePathsMatch(InventoryDirector id, UsageArea area)
    {
      return area?.UsableItem.ResourcePath.Equals(id.ActiveSlot.Item.Scene.ResourcePath) ?? false;
    }

    private static void TryRedeemItem(InventoryDirector id, ItemBase item)
    {
      if (item != null)
        id.AddItem(item);
    }
  }
}
