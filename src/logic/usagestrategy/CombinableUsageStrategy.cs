/*
 * Combines the active and previous inventory items when the previous one has a pair naming the
 * active item's scene, and replaces both with that pair's result.
 */
using lanraro.scripts.logic.mediators;
using lanraro.scripts.logic.types.item;
using lanraro.scripts.logic.types.navigation;

namespace lanraro.scripts.logic.usagestrategy
{
  public class CombinableUsageStrategy : IUsageStrategy
  {
    public bool Action(InventoryDirector id, UsageArea area)
    {
      if (id.ActiveSlot?.Item is not CombinableItem active || id.PreviousSlot?.Item is not CombinableItem previous)
        return false;

      ItemBase combinedItem = GetCombinedItem(active, previous);
      // With no matching pair the method still returns true, and both items stay in place.
      if (combinedItem == null) return true;

      id.ActiveSlot.RemoveItem();
      id.PreviousSlot.RemoveItem();
      id.AddItem(combinedItem);

      return true;
    }
    
    private static ItemBase GetCombinedItem(ItemBase active, CombinableItem previous)
    {
      // The first pair whose partner scene matches is chosen.
      return previous.ItemPairs
        .Find(m => m.ConnectTo.ResourcePath == active.Scene.ResourcePath)?.ResultItem;
    }
  }
}
