/*
 * Inventory states receive slot presses through ActionWithSlot and switch the director's state
 * through ChangeState.
 */
using lanraro.scripts.fragments;
using lanraro.scripts.logic.mediators;

namespace lanraro.scripts.logic.inventorystate
{
    public interface IStateInventory
    {
        void ActionWithSlot(InventoryDirector id, Slot slot);
        void ChangeState(InventoryDirector id, IStateInventory stateInventory);
    }
}
