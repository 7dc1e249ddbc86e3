/*
 * Owns the inventory slots and the current selection state. Slot taps go to the current
 * IStateInventory, which sets ActiveSlot, PreviousSlot and StateInventory here and calls UseItem.
 * UseItem runs the item's usage strategy and may end the selection. AddItem places collected items
 * and merges collection items into a slot that holds a matching one.
 */
namespace lanraro.scripts.logic.mediators {
    using System.Collections.Generic;
    using System.Linq;
    using Godot;
    using inventorystate;
    using fragments;
    using autoload;
    using types.item;
    using types.navigation;

    public class InventoryDirector : Node {
        public Slot ActiveSlot { get; set; }
        
        public Slot PreviousSlot { get; set; }

        private List<Slot> Slots { get; } = new List<Slot>();

        public ItemZoomDialog ZoomDialog { get; private set; }
        
        public IStateInventory StateInventory { get; set; } = InventoryIdle.GetInstance;

        public NavigationDirector NavigationDirector { get; set; }

        public override void _Ready() {
            InitializeSlots();
            ZoomDialog = GetNode<ItemZoomDialog>("ItemZoomDialog");
            NavigationDirector = GetNode<NavigationDirector>("/root/Level/NavigationDirector");
        }

        /// <summary>
        /// Only direct children are collected, in child order, and that order decides which free
        /// slot is filled first.
        /// </summary>
        private void InitializeSlots() {
            foreach (var child in GetChildren()) {
                if (child is Slot slot) {
                    Slots.Add(slot);
                }
            }
        }

        public void UseItem(UsageArea area = null) {
            var item = ActiveSlot?.Item;
            // Null when no slot is active; only a true result counts as success.
            bool? useSuccess = ActiveSlot?.Item.UsageStrategy.Action(this, area);
            if (useSuccess != true) {
                // A failure sound plays only when the use targeted an area that has one.
                if (area?.FailureSound != null) {
                    GetNode<SoundPlayer>("/root/SoundPlayer").SetAndPlay(area.FailureSound);
                }
            }

            // A selection ends once the item left its slot, or after a failed use on an area.
            if (!(item is ZoomableItem) && (ActiveSlot?.Item != item || area != null && useSuccess != true)) {
                StateInventory.ChangeState(this, InventoryIdle.GetInstance);
            }
        }

        /// <summary>
        /// Returns true when the chosen slot ends up occupied. With no matching or free slot it
        /// returns false and nothing is stored.
        /// </summary>
        public bool AddItem(ItemBase item) {
            var slot = GetSlot(item);

            if (item is CollectionItem collectionItem && slot?.IsFree() == false) {
                slot.AddItemToCollection(collectionItem);
            }
            else {
                slot?.InsertItem(item);
            }
            
            return slot?.IsFree() == false;
        }

        private Slot GetSlot(ItemBase item) {
            return item is CollectionItem 
                ? GetCollectionItemSlot(item) ?? GetFreeSlot() 
                : GetFreeSlot();
        }
        
        private Slot GetFreeSlot() {
            return Slots.Find(s => s.IsFree());
        }

        /// <summary>
        /// A slot matches when its collection item has the same scene path as the new item or lists
        /// that path among its friend items.
        /// </summary>
        private Slot GetCollectionItemSlot(ItemBase i) {
            return Slots.Find(s =>
                s.Item is CollectionItem item 
                && (item.FriendItems.Any(t => t.Scene.ResourcePath == i.Scene.ResourcePath) || 
                    item.Scene.ResourcePath == i.Scene.ResourcePath));
        }
    }
}
