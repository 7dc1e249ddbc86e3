/*
 * Inventory tests on a small level built through Enter. The level has a Room with three UsageAreas
 * that each accept one item scene and show "Opened", and a Hall that navigates to a hidden Shelf.
 * On the Shelf sits a Chest that gives a Coin and also changes the history, the Door and the Safe
 * puzzle. Items are added straight to the inventory, and taps on slots and areas then drive
 * selection, combining, zooming and use, including a save and reload.
 */
using System.Collections.Generic;
using Godot;
using lanraro.scripts.logic.inventorystate;
using lanraro.scripts.logic.types.item;
using lanraro.scripts.logic.types.navigation;
using Xunit;
using static lanraro.Host.Scenes;

namespace lanraro.Tests
{
    public class InventoryTests : LevelTest
    {
        /// <summary>
        /// Each friend is a separate CollectionItem with an empty friend list, so a part knows its
        /// friends only through their scenes.
        /// </summary>
        private static CollectionItem Part(string name, params string[] friends) => new CollectionItem
        {
            Scene = Scene(name),
            FriendItems = new List<CollectionItem>(System.Array.ConvertAll(friends, f => new CollectionItem
                {Scene = Scene(f), FriendItems = new List<CollectionItem>()}))
        };

        /// <summary>
        /// The failure sound's file name is what the refusal tests look for in the printed output.
        /// </summary>
        private static UsageArea Area(string name, string usable, ItemBase reward = null) => N<UsageArea>(name).With(a =>
        {
            a.UsableItem = Scene(usable);
            a.RedeemableItem = reward;
            a.FailureSound = new AudioStreamSample {ResourcePath = "res://assets/audio/navigate_back.wav"};
            a.Views.Add("Opened");
        });

        private void EnterWith(params ItemBase[] items)
        {
            Enter(() => new Node[]
            {
                View<Node2D>("Room", Area("Door", "Key"), Area("Gate", "Wheel"), Area("Well", "Rope")),
                Hidden(View<Node2D>("Opened")),
                View<Node2D>("Hall", N<NavigateArea>("ToShelf").With(a => { a.AddBackButton = true; a.Views.Add("Shelf"); }))
            }, () => new Node[]
            {
                Hidden(View<Node2D>("Shelf", N<Node2D>("Inner", Area("Chest", "Key", Regular("Coin")).With(a =>
                {
                    // These settings give the Chest the side effects the regular-item test checks:
                    // Shelf leaves the navigation history, the Door's views are emptied and the
                    // Safe puzzle's preconditions change.
                    a.SuperViewToRemove = "Shelf";
                    a.FirstViewRemovalAreas.Add(Nd + "Main/Room/Door");
                    a.PreconditionPuzzle = "/root/Level/Puzzles/Safe";
                    // This replaces the "Opened" view that Area added, so using the Chest reveals
                    // ShelfOpen instead.
                    a.Views[0] = "ShelfOpen";
                })), Hidden(View<Node2D>("ShelfOpen"))))
            },
                () => new Node[] {Safe(2)}, 5);
            // The tests read items back from Slot(1), Slot(2) and so on in the order given here,
            // while parts of one collection share a single slot.
            foreach (var item in items) Inv.AddItem(item);
        }

        [Fact]
        public void ATapSelectsASlotASecondDeselectsItAndATapOnAnotherMovesTheSelection()
        {
            EnterWith(Regular("Key"), Regular("Pen"));
            Assert.Contains("[sound] select_item.wav", PrintedBy(() => Tap("InventoryDirector/Slot1")));
            Assert.Same(Slot(1), Inv.ActiveSlot);
            Assert.True(Slot(1).Pressed);
            Assert.Contains("[sound] deselect_item.wav", PrintedBy(() => Tap("InventoryDirector/Slot1")));
            Assert.Null(Inv.ActiveSlot);
            Assert.False(Slot(1).Pressed);
            Assert.Same(InventoryIdle.GetInstance, Inv.StateInventory);

            Tap("InventoryDirector/Slot1");
            Tap("InventoryDirector/Slot2");
            Assert.Same(Slot(2), Inv.ActiveSlot);
            Assert.False(Slot(1).Pressed);
            Assert.True(Slot(2).Pressed);
        }

        [Fact]
        public void CollectionPartsShareOneSlotAndCountAsUnitedOnlyWithEveryPart()
        {
            EnterWith(Part("WheelA", "WheelB", "WheelC"), Part("WheelB", "WheelA", "WheelC"));
            // WheelB joins WheelA's slot, so slot 2 stays free. The wheel counts as united only
            // once WheelC, the last listed friend, arrives, and even then it takes no new slot.
            var wheel = (CollectionItem) Slot(1).Item;
            Assert.True(Slot(2).IsFree());
            Assert.False(wheel.IsItemUnited);
            Inv.AddItem(Part("WheelC", "WheelA", "WheelB"));
            Assert.True(wheel.IsItemUnited);
            Assert.True(Slot(2).IsFree());
        }

        [Fact]
        public void TwoCombinableItemsGiveTheResultTheirPairNamesInThePairOrder()
        {
            var hook = new CombinableItem {Scene = Scene("Hook"), ItemPairs = new List<ItemPair>
                {new ItemPair {ConnectTo = Scene("Stick"), ResultItem = Regular("Pole")}}};
            EnterWith(hook, new CombinableItem {Scene = Scene("Stick"), ItemPairs = new List<ItemPair>()});
            // With Stick selected, a tap on Hook combines nothing, since Stick's pair list is
            // empty. The tap on Stick that follows then matches the pair Hook names, and the
            // result Pole lands in Hook's slot.
            Tap("InventoryDirector/Slot2");
            Tap("InventoryDirector/Slot1");
            Assert.Same(hook, Slot(1).Item);

            Tap("InventoryDirector/Slot2");
            Assert.Equal("res://scenes/items/Pole.tscn", Slot(1).Item.Scene.ResourcePath);
            Assert.True(Slot(2).IsFree());
            Assert.Null(Inv.ActiveSlot);
        }

        [Fact]
        public void AZoomableItemOpensTheZoomDialogAndClosingItReturnsToIdle()
        {
            EnterWith(new ZoomableItem {Scene = Scene("Note"), ZoomableScene = Scene("NoteBig")});
            Tap("InventoryDirector/Slot1");
            Assert.True(Inv.ZoomDialog.Visible);
            Assert.NotNull(Inv.ZoomDialog.GetNodeOrNull("NoteBig"));
            // Hide stands for the dialog's close button, as Program.Close does.
            Inv.ZoomDialog.Hide();
            Assert.Same(InventoryIdle.GetInstance, Inv.StateInventory);
            Assert.False(Slot(1).Pressed);
        }

        [Fact]
        public void EveryItemTypeAndTheActiveSlotComeBackAfterASaveAndALoad()
        {
            var wheel = Part("WheelA", "WheelB");
            // WheelB's friend list now points back at the first wheel, so the save and load must
            // cope with a cycle among the items.
            wheel.FriendItems[0].FriendItems.Add(wheel);
            EnterWith(Regular("Key"), new ReusableItem {Scene = Scene("Torch"), LongUsage = true},
                wheel, new CombinableItem {Scene = Scene("Hook"), ItemPairs = new List<ItemPair>
                    {new ItemPair {ConnectTo = Scene("Stick"), ResultItem = Regular("Pole")}}},
                new ZoomableItem {Scene = Scene("Note"), ZoomableScene = Scene("NoteBig")});
            Tap("InventoryDirector/Slot1");

            Reload();
            Assert.IsType<RegularItem>(Slot(1).Item);
            Assert.True(((ReusableItem) Slot(2).Item).LongUsage);
            Assert.Equal("res://scenes/items/WheelB.tscn", ((CollectionItem) Slot(3).Item).FriendItems[0].Scene.ResourcePath);
            Assert.Equal("res://scenes/items/Pole.tscn", ((CombinableItem) Slot(4).Item).ItemPairs[0].ResultItem.Scene.ResourcePath);
            Assert.Equal("res://scenes/items/NoteBig.tscn", ((ZoomableItem) Slot(5).Item).ZoomableScene.ResourcePath);
            // The selected slot survives the reload as well and is shown pressed again.
            Assert.Same(Slot(1), Inv.ActiveSlot);
            Assert.True(Slot(1).Pressed);
        }

        [Fact]
        public void AWrongItemPlaysTheFailureSoundAndChangesNothing()
        {
            EnterWith(Regular("Pen"));
            Tap("InventoryDirector/Slot1");
            // The Door accepts only Key, so the selected Pen is refused, and it stays in its slot
            // with the Room still visible.
            Assert.Contains("[sound] navigate_back.wav", PrintedBy(() => Tap(Room + "Door")));
            Assert.False(Node<UsageArea>(Room + "Door").IsItemUsed);
            Assert.False(Slot(1).IsFree());
            Assert.True(Node<CanvasItem>("NavigationDirector/Main/Room").Visible);
        }

        [Fact]
        public void ARegularItemIsUsedUpGivesItsRewardAndUpdatesHistoryAreasAndPreconditions()
        {
            EnterWith(Regular("Key"));
            // The Shelf starts hidden and Touch refuses controls that are not visible, so the Hall
            // must be left for the Shelf before the Chest can be tapped.
            Tap("NavigationDirector/Main/Hall/ToShelf");
            Tap("InventoryDirector/Slot1");
            Tap("NavigationDirector/Shelf/Inner/Chest");

            Assert.True(Node<UsageArea>("NavigationDirector/Shelf/Inner/Chest").IsItemUsed);
            Assert.True(Node<CanvasItem>("NavigationDirector/Shelf/ShelfOpen").Visible);
            Assert.True(Slot(1).IsFree());
            Assert.Equal("res://scenes/items/Coin.tscn", Slot(2).Item.Scene.ResourcePath);
            // The Chest's SuperViewToRemove takes Shelf out of the navigation history, and its
            // FirstViewRemovalAreas empty the Door's views.
            Assert.DoesNotContain(Nd + "Shelf", Nav.NavigationHistory);
            Assert.Empty(Node<UsageArea>(Room + "Door").Views);
            Assert.Equal(1, Node<lanraro.scripts.puzzle.NumPadPuzzle>("Puzzles/Safe").PreConditions);
        }

        [Fact]
        public void AReusableItemWithLongUsageStaysSelectedAndOneKeptAfterUseStaysInItsSlot()
        {
            EnterWith(new ReusableItem {Scene = Scene("Torch"), LongUsage = true},
                new ReusableItem {Scene = Scene("Rope"), IsKeptAfterUsage = true});
            Tap("InventoryDirector/Slot1");
            // A LongUsage item tapped on an area is not refused and stays the active selection
            // afterwards.
            Assert.DoesNotContain("[sound] navigate_back.wav", PrintedBy(() => Tap(Room + "Door")));
            Assert.Same(Slot(1), Inv.ActiveSlot);

            // The first tap deselects the torch, so the next tap selects the rope on its own
            // rather than acting on the torch.
            Tap("InventoryDirector/Slot1");
            Tap("InventoryDirector/Slot2");
            Tap(Room + "Well");
            // IsKeptAfterUsage leaves the rope in its slot after the Well's "Opened" view is
            // shown.
            Assert.Equal("res://scenes/items/Rope.tscn", Slot(2).Item.Scene.ResourcePath);
            Assert.True(Node<CanvasItem>("NavigationDirector/Main/Opened").Visible);
        }

        [Fact]
        public void ACollectionItemIsRefusedUntilUnited()
        {
            // Wheel lists Spoke as its friend, so the Gate refuses the wheel while it is alone in
            // the slot.
            EnterWith(Part("Wheel", "Spoke"));
            Tap("InventoryDirector/Slot1");
            Tap(Room + "Gate");
            Assert.False(Node<UsageArea>(Room + "Gate").IsItemUsed);

            // Once Spoke shares the slot the wheel counts as united, so the same use of the Gate
            // succeeds and empties the slot.
            Inv.AddItem(Part("Spoke", "Wheel"));
            Tap("InventoryDirector/Slot1");
            Tap(Room + "Gate");
            Assert.True(Node<UsageArea>(Room + "Gate").IsItemUsed);
            Assert.True(Slot(1).IsFree());
        }
    }
}
