/*
 * Opens the zoom dialog on the active item and returns true without using the area; an item that
 * is not zoomable is passed as null.
 */
using lanraro.scripts.logic.mediators;
using lanraro.scripts.logic.types.item;
using lanraro.scripts.logic.types.navigation;

namespace lanraro.scripts.logic.usagestrategy
{
  public class ZoomableUsageStrategy : IUsageStrategy
  {
    public bool Action(InventoryDirector id, UsageArea area)
    {
      id.ZoomDialog.ZoomIn(id.ActiveSlot?.Item as ZoomableItem);
      return true;
    }
  }
}
