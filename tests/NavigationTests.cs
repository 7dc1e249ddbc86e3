/*
 * Checks how navigation and collect areas change what is shown, using views built in code. Tapping
 * an area pushes or swaps views on the NavigationDirector. Collecting an item fills the first free
 * inventory slot, drops views from the areas linked to it, and lowers the precondition count of a
 * puzzle. Reload then checks that the history, area views, shown view and inventory come back
 * after a save.
 */
using System.Linq;
using Godot;
using lanraro.scripts.logic.types.item;
using lanraro.scripts.logic.types.navigation;
using lanraro.scripts.logic.types.other;
using lanraro.scripts.puzzle;
using Xunit;
using static lanraro.Host.Scenes;

namespace lanraro.Tests
{
    public class NavigationTests : LevelTest
    {
        /// <summary>
        /// Pen is linked three ways: to Drawer through AreaToSyncWith, to Lamp through
        /// FirstViewRemovalAreas, and to the Safe puzzle through PreconditionPuzzle. Coin in Hall
        /// also syncs with the same Drawer, so both collections act on one view list.
        /// </summary>
        private Node[] Views() => new Node[]
        {
            View<PersistableNode2D>("Room",
                N<CollectArea>("Pen").With(a =>
                {
                    a.CollectableItem = Regular("Pen");
                    a.Views.Add("RoomNoPen");
                    a.AreaToSyncWith = "../Drawer";
                    a.FirstViewRemovalAreas.Add("../Lamp");
                    a.PreconditionPuzzle = "/root/Level/Puzzles/Safe";
                }),
                N<NavigateArea>("Drawer").With(a => a.Views.AddRange(new NodePath[] {"DrawerOpen", "RoomNoPen", "DrawerEmpty"})),
                N<NavigateArea>("Lamp").With(a => a.Views.AddRange(new NodePath[] {"LampOn", "LampOff"}))),
            Hidden(View<PersistableNode2D>("RoomNoPen")),
            View<PersistableNode2D>("Hall", N<NavigateArea>("ToShelf").With(a =>
            {
                a.AddBackButton = true;
                a.Views.Add("Shelf");
            }), N<CollectArea>("Coin").With(a =>
            {
                a.CollectableItem = Regular("Coin");
                a.AreaToSyncWith = "../../Room/Drawer";
            }))
        };

        /// <summary>
        /// Shelf is a top-level view beside Main, and Safe starts with one precondition for Pen to
        /// clear.
        /// </summary>
        private void EnterRoom() => Enter(Views, () => new Node[] {Hidden(View<PersistableNode2D>("Shelf"))},
            () => new Node[] {Safe(1)});

        [Fact]
        public void ANavigateAreaWithABackButtonPushesItsViewAndBackPopsIt()
        {
            EnterRoom();
            Assert.Contains("[sound] navigate_forward.wav", PrintedBy(() => Tap("NavigationDirector/Main/Hall/ToShelf")));
            Assert.False(Node<CanvasItem>("NavigationDirector/Main").Visible);
            Assert.True(Node<CanvasItem>("NavigationDirector/Shelf").Visible);
            // Forward navigation hides Main and pushes the Shelf path; back pops it and leaves a
            // single entry.
            Assert.Equal(Nd + "Shelf", Nav.NavigationHistory.Peek());

            Assert.Contains("[sound] navigate_back.wav", PrintedBy(() => Tap("NavigationDirector/BackButton")));
            Assert.True(Node<CanvasItem>("NavigationDirector/Main").Visible);
            Assert.False(Node<CanvasItem>("NavigationDirector/Shelf").Visible);
            Assert.False(Node<CanvasItem>("NavigationDirector/BackButton").Visible);
            Assert.Single(Nav.NavigationHistory);
        }

        [Fact]
        public void ACollectAreaAddsItsItemSyncsTrimsAndCountsDownUnlessTheInventoryIsFull()
        {
            EnterRoom();
            // All three slots are filled first, so tapping Pen changes nothing: the Room view
            // stays shown and the Safe keeps 1 precondition.
            for (var i = 0; i < 3; i++) Inv.AddItem(Regular("Stone" + i));
            Tap(Room + "Pen");
            Assert.True(Node<CanvasItem>("NavigationDirector/Main/Room").Visible);
            Assert.Equal(1, Node<NumPadPuzzle>("Puzzles/Safe").PreConditions);

            Slot(2).RemoveItem();
            // With slot 2 emptied, Pen lands in slot 2, because that is the first free slot.
            Assert.Contains("[sound] collect_item.wav", PrintedBy(() => Tap(Room + "Pen")));
            Assert.Equal("res://scenes/items/Pen.tscn", Slot(2).Item.Scene.ResourcePath);
            Assert.False(Node<CanvasItem>("NavigationDirector/Main/Room").Visible);
            Assert.True(Node<CanvasItem>("NavigationDirector/Main/RoomNoPen").Visible);
            // Collecting Pen drops Drawer's first view, leaving RoomNoPen and DrawerEmpty, and
            // drops Lamp's first view, leaving LampOff. It also brings Safe's preconditions from 1
            // to 0.
            Assert.Equal(new[] {Nd + "Main/RoomNoPen", Nd + "Main/DrawerEmpty"},
                Node<ClickAreaBase>(Room + "Drawer").Views.Select(v => v.ToString()));
            Assert.Equal(new[] {Nd + "Main/LampOff"}, Node<ClickAreaBase>(Room + "Lamp").Views.Select(v => v.ToString()));
            Assert.Equal(0, Node<NumPadPuzzle>("Puzzles/Safe").PreConditions);

            Slot(1).RemoveItem();
            Tap("NavigationDirector/Main/Hall/Coin");
            Assert.Equal("res://scenes/items/Coin.tscn", Slot(1).Item.Scene.ResourcePath);
            // Coin also syncs with Drawer and drops its new first view, so only DrawerEmpty is
            // left.
            Assert.Equal(new[] {Nd + "Main/DrawerEmpty"}, Node<ClickAreaBase>(Room + "Drawer").Views.Select(v => v.ToString()));
        }

        [Fact]
        public void TheDirectorAndTheAreasComeBackTheSameAfterASaveAndALoad()
        {
            EnterRoom();
            Tap(Room + "Pen");
            Tap("NavigationDirector/Main/Hall/ToShelf");
            var history = Nav.NavigationHistory.ToArray();
            var drawer = Node<ClickAreaBase>(Room + "Drawer").Views.Select(v => v.ToString()).ToArray();

            // The expected values are captured before Reload; the nodes are then rebuilt and
            // restored from the save. Pen was collected into an empty inventory, so it is back in
            // slot 1.
            Reload();
            Assert.Equal(history, Nav.NavigationHistory.ToArray());
            Assert.True(Node<CanvasItem>("NavigationDirector/BackButton").Visible);
            Assert.Equal(drawer, Node<ClickAreaBase>(Room + "Drawer").Views.Select(v => v.ToString()));
            Assert.True(Node<CanvasItem>("NavigationDirector/Main/RoomNoPen").Visible);
            Assert.IsType<RegularItem>(Slot(1).Item);
        }
    }
}
