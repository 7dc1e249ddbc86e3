/*
 * State for an inventory with no slot selected. Tapping any slot marks it pressed, makes it active
 * and moves the director to the selected state.
 */
namespace lanraro.scripts.logic.inventorystate {
    using System;
    using mediators;
    using fragments;
    using types.item;

    public sealed class InventoryIdle : IStateInventory {
        /// <summary>
        /// One shared instance, created on first use, serves every director; it keeps no
        /// per-director data.
        /// </summary>
        public static InventoryIdle GetInstance => Lazy.Value;

        private static readonly Lazy<InventoryIdle> Lazy = new Lazy<InventoryIdle>(() => new InventoryIdle());

        private InventoryIdle() {
        }

        public void ChangeState(InventoryDirector id, IStateInventory stateInventory) {
            id.StateInventory = stateInventory;
        }

        public void ActionWithSlot(InventoryDirector id, Slot slot) {
            if (slot.Item is ZoomableItem) {
                id.ActiveSlot = slot;
                id.ActiveSlot.SetSlotPressed(true);
                // The state is switched before UseItem, so any state change that UseItem triggers
                // goes through InventorySelected and clears the pressed slots. Only zoomable items
                // are used right on selection.
                ChangeState(id, InventorySelected.GetInstance);
                id.UseItem();
            } else {
                id.ActiveSlot = slot;
                id.ActiveSlot.SetSlotPressed(true);
                ChangeState(id, InventorySelected.GetInstance);
            }
        }
    }
}
