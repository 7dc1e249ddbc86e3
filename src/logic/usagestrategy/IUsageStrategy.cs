/*
 * Strategy for using the inventory on a usage area, returning a bool from Action.
 */
using lanraro.scripts.logic.mediators;
using lanraro.scripts.logic.types.navigation;

namespace lanraro.scripts.logic.usagestrategy
{
    public interface IUsageStrategy
    {
        bool Action(InventoryDirector id, UsageArea usageArea);
    }
}
