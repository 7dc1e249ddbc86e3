/*
 * State for an inventory with a selected slot. Tapping the same slot again returns to idle.
 * Tapping another slot moves the selection there, keeps the old slot as PreviousSlot and uses the
 * new item.
 */
namespace lanraro.scripts.logic.inventorystate {
    using System;
    using mediators;
    using fragments;

    public sealed class InventorySelected : IStateInventory {
        public static InventorySelected GetInstance => Lazy.Value;

        private static readonly Lazy<InventorySelected> Lazy = new Lazy<InventorySelected>(() => new InventorySelected());

        private InventorySelected() {
        }
        
        /// <summary>
        /// Leaving this state always unpresses and forgets both the active and the previous slot,
        /// whatever state comes next.
        /// </summary>
        public void ChangeState(InventoryDirector id, IStateInventory stateInventory) {
            id.ActiveSlot?.SetSlotPressed(false);
            id.PreviousSlot?.SetSlotPressed(false);
            id.ActiveSlot = null;
            id.PreviousSlot = null;
            id.StateInventory = stateInventory;
        }

        public void ActionWithSlot(InventoryDirector id, Slot slot) {
            if (slot == id.ActiveSlot) {
                ChangeState(id, InventoryIdle.GetInstance);
            } else {
                id.ActiveSlot?.SetSlotPressed(false);
                // PreviousSlot holds the slot that was active before this tap, and it is cleared
                // only by ChangeState.
                id.PreviousSlot = id.ActiveSlot;
                id.ActiveSlot = slot;
                id.ActiveSlot.SetSlotPressed(true);
                id.UseItem();
            }
        }
    }
}
