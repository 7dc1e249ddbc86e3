/*
 * Uses a collection item on an area only once its parts are united. On a match it plays effects,
 * marks the area used, removes the item, shows the next view and lowers puzzle preconditions.
 */
using lanraro.scripts.logic.mediators;
using lanraro.scripts.logic.types.item;
using lanraro.scripts.logic.types.navigation;

namespace lanraro.scripts.logic.usagestrategy
{
  public class CollectionUsageStrategy : IUsageStrategy
  {
    public bool Action(InventoryDirector id, UsageArea area)
    {
      if (!IsItemCompleteAndMatches(id, area)) return false;

      area.PlayParticlesEffect();
      area.IsItemUsed = true;
      id.ActiveSlot.RemoveItem();
      id.NavigationDirector.ShowNextView(area);
      area.RemoveDeprecatedViews();
      area.UpdatePuzzlePreconditions();
      return true;
    }

    private static bool IsItemCompleteAndMatches(InventoryDirector id, UsageArea area)
    {
      // It matches when the item's own scene, or any friend's scene, has the area's UsableItem
      // path.
      if (id.ActiveSlot?.Item is CollectionItem item && item.IsItemUnited)
        return item.Scene.ResourcePath == area?.UsableItem.ResourcePath ||
               item.FriendItems.Exists(m => m.Scene.ResourcePath == area?.UsableItem.ResourcePath);
      return false;
    }
  }
}
