/*
 * Inventory slot button that holds at most one item, draws its graphics as children, and saves or
 * restores itself as part of the persist group. Presses are handed to the current inventory state
 * of the InventoryDirector parent. InsertItem, AddItemToCollection and RemoveItem change the
 * contents and switch the button between disabled and toggle mode. Save records the node path,
 * whether this is the active slot and the item's data; Load rebuilds the item and its graphics
 * from that data.
 */
using System.Collections.Generic;
using Godot;
using Newtonsoft.Json;
using System.Linq;
using System;
using lanraro.scripts.autoload;
using lanraro.scripts.logic;
using lanraro.scripts.logic.mediators;
using lanraro.scripts.logic.types.item;
using C = lanraro.scripts.autoload.C;

namespace lanraro.scripts.fragments
{
    /// <summary>
    /// Represents an inventory slot. Any item can be inserted.
    /// </summary>
    public class Slot : Button, IPersist
    {
        public ItemBase Item { get; set; }

        private AudioStreamSample _selectSound;
        private AudioStreamSample _unselectSound;
        private AudioStreamSample _collectItemSound;
        private AnimationPlayer _collectAnimation;

        /// <summary>
        /// The parent node; _Ready requires the slot to sit directly under an InventoryDirector.
        /// </summary>
        private InventoryDirector InventoryDirector { get; set; }

        public override void _Ready()
        {
            AddToGroup(C.PersistGroup);
            _selectSound = ResourceLoader.Load<AudioStreamSample>(C.SelectSlotSound);
            _unselectSound = ResourceLoader.Load<AudioStreamSample>(C.UnselectSlotSound);
            _collectItemSound = ResourceLoader.Load<AudioStreamSample>(C.CollectItemSound);
            _collectAnimation = GetNode<AnimationPlayer>("CollectAnimation");
            InventoryDirector = GetParent<InventoryDirector>();
            // The slot starts empty and disabled, so Load must run after _Ready or its restored
            // item would be cleared.
            Item = null;
            Disabled = true;
        }

        public override void _Pressed()
        {
            // Plays the select sound when the button ends up pressed and the unselect sound
            // otherwise, then lets the inventory state decide what the press means.
            PlaySelectionSound(Pressed);
            InventoryDirector.StateInventory.ActionWithSlot(InventoryDirector, this);
        }

        public void SetSlotPressed(bool value)
        {
            Pressed = value;
        }

        public void InsertItem(ItemBase item)
        {
            Item = item;
            Item.Graphics = Item.Scene.Instance();
            AddChild(Item.Graphics);
            PlayCollectionEffects();
            Disabled = false;
            ToggleMode = true;
        }

        public void AddItemToCollection(CollectionItem subItem)
        {
            var itemAsCollectionItem = Item as CollectionItem;

            // Collection parts are matched by the resource path of their scene.
            var collectionFriend = itemAsCollectionItem?.FriendItems.Find(
                m => m.Scene.ResourcePath == subItem.Scene.ResourcePath);

            // Only an item not yet united accepts parts. It becomes united once every friend item
            // has graphics; with two friends, that happens after both are added.
            if (collectionFriend != null && !itemAsCollectionItem.IsItemUnited)
            {
                collectionFriend.IsCollected = true;
                collectionFriend.Graphics = collectionFriend.Scene.Instance();
                AddChild(collectionFriend.Graphics);
                PlayCollectionEffects();
                itemAsCollectionItem.IsItemUnited = itemAsCollectionItem.FriendItems.TrueForAll(m => m.Graphics != null);
            }
        }

        public void RemoveItem()
        {
            if (Item is CollectionItem item) item.FriendItems.ForEach(m => m.Graphics.QueueFree());
            Item.Graphics.QueueFree();
            Item = null;
            Disabled = true;
        }

        private void PlaySelectionSound(bool buttonPressed)
        {
            GetNode<SoundPlayer>(C.SoundPath).SetAndPlay(buttonPressed ? _selectSound : _unselectSound);
        }

        private void PlayCollectionEffects()
        {
            _collectAnimation.CurrentAnimation = "CollectItem";
            _collectAnimation.Play();
            GetNode<SoundPlayer>(C.SoundPath).SetAndPlay(_collectItemSound);
        }

        public bool IsFree()
        {
            return Item == null;
        }

        public Dictionary<string, object> Save()
        {
            var saveDict = new Dictionary<string, object>
            {
                {"GetPath", GetPath().ToString()},
                {"IsActive", InventoryDirector.ActiveSlot == this}
            };
            // An empty slot stores no Item entry, so Load skips both restoring an item and the
            // active flag.
            if (Item != null) saveDict.Add("Item", Item.Save());
            return saveDict;
        }

        public void Load(Dictionary<string, object> dictionary)
        {
            if (!dictionary.ContainsKey("Item")) return;
            var itemData =
                JsonConvert.DeserializeObject<Dictionary<string, object>>(dictionary["Item"].ToString());
            var itemType = itemData["Type"] as string;
            // The stored type name is resolved by reflection. A missing or unknown name falls back
            // to int, whose instance is not an ItemBase, so Item stays null.
            Item = Activator.CreateInstance(Type.GetType(itemType ?? "int") ?? typeof(int)) as ItemBase;
            if (Item != null)
            {
                Item.Load(itemData);
                Item.Graphics = Item.Scene.Instance();
                AddChild(Item.Graphics);
                Disabled = false;
                ToggleMode = true;
                // Graphics are rebuilt only for collection parts marked as collected.
                if (Item is CollectionItem collectionItem)
                    collectionItem.FriendItems.Where(item => item.IsCollected)
                        .ToList().ForEach(m =>
                        {
                            m.Graphics = m.Scene.Instance();
                            AddChild(m.Graphics);
                        });
            }

            // An active slot replays a press, which plays the sound and runs the inventory state's
            // slot action.
            if ((bool) dictionary["IsActive"]) _Pressed();
        }
    }
}
