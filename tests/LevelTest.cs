/*
 * Builds a small level-1 scene tree in code so tests can drive navigation, inventory and puzzles
 * without the real level files. Enter registers a builder for level 1's scene path with
 * ResourceLoader.Scenes and then loads that path. The builder assembles the views, top-level
 * views, slots and puzzles that a test supplies, around the fixed nodes the level needs. The Nav,
 * Inv and Slot properties look nodes up in the current scene afterwards. Reload relies on Enter
 * having registered level 1 first.
 */
using System;
using System.Linq;
using Godot;
using lanraro.scripts.autoload;
using lanraro.scripts.fragments;
using lanraro.scripts.logic;
using lanraro.scripts.logic.mediators;
using lanraro.scripts.logic.types.item;
using lanraro.scripts.puzzle;
using static lanraro.Host.Scenes;

namespace lanraro.Tests
{
    /// <summary>
    /// The level's skeleton, as the runner's stand-in level has it, around the views, top-level
    /// views and puzzles a test builds; entered as level 1 through the Preloader.
    /// </summary>
    public abstract class LevelTest : GameTest
    {
        /// <summary>
        /// Absolute prefix that navigation views resolve to. NavigationTests compares area views
        /// and history entries against Nd plus a path relative to the director.
        /// </summary>
        protected const string Nd = "/root/Level/NavigationDirector/";
        protected const string Room = "NavigationDirector/Main/Room/";

        protected NavigationDirector Nav => Node<NavigationDirector>("NavigationDirector");
        protected InventoryDirector Inv => Node<InventoryDirector>("InventoryDirector");
        protected Slot Slot(int nr) => Node<Slot>("InventoryDirector/Slot" + nr);

        protected static PackedScene Scene(string name)
        {
            var path = $"res://scenes/items/{name}.tscn";
            // The builder is registered under the item path before loading, so the loaded scene
            // yields a Sprite of that name. Its ResourcePath is this path, which is what
            // NavigationTests reads back from a slot's item.
            ResourceLoader.Scenes[path] = () => N<Sprite>(name);
            return ResourceLoader.Load<PackedScene>(path);
        }

        protected static RegularItem Regular(string name) => new RegularItem {Scene = Scene(name)};

        /// <summary>
        /// A NumPad puzzle "Safe" (code 1234), hidden until revealed.
        /// </summary>
        protected static NumPadPuzzle Safe(int preConditions = 0) => Hidden(N<NumPadPuzzle>("Safe",
            Enumerable.Range(0, 10).Select(i => (Node) N<Button>("Nr" + i)).Concat(new Node[]
                {N<Label>("Code"), N<ColorRect>("ColorRect"), N<Button>("Cancel"), N<Button>("Clear"), N<Button>("Enter")}).ToArray())
            .With(p =>
            {
                p.CorrectSolution = "1234";
                p.PreConditions = preConditions;
            }));

        protected static T View<T>(string name, params Node[] children) where T : CanvasItem, new() => N<T>(name, children);

        protected void Enter(Func<Node[]> main, Func<Node[]> top = null, Func<Node[]> puzzles = null, int slots = 3)
        {
            if (Tree == null) Start();
            // main, top and puzzles are called inside the builder, so every load builds fresh
            // nodes and Reload sees the restored state rather than the old instances. Slot is
            // written fully qualified here because the instance method Slot(int) would otherwise
            // hide the statically imported helper. With slots = 3 the inventory gets Slot1 to
            // Slot3 followed by ItemZoomDialog.
            ResourceLoader.Scenes[C.GetScenePath(1)] = () => N<LevelManager>("Level",
                N<NavigationDirector>("NavigationDirector", new Node[]
                    {
                        Hidden(N<ButtonWithSound>("BackButton")),
                        N<Node2D>("Main", main().Append(Hidden(N<Node2D>("MainDoorOpen", N<Control>("ExitLevel")))).ToArray())
                    }.Concat(top?.Invoke() ?? new Node[0]).ToArray()),
                N<InventoryDirector>("InventoryDirector",
                    Enumerable.Range(1, slots).Select(i => (Node) lanraro.Host.Scenes.Slot("Slot" + i)).Append(N<ItemZoomDialog>("ItemZoomDialog")).ToArray()),
                N<Node>("Puzzles", puzzles?.Invoke() ?? new Node[0]));
            Load(C.GetScenePath(1));
        }

        /// <summary>
        /// The quit request saves the level; entering it again restores it.
        /// </summary>
        protected void Reload()
        {
            // The quit request has to come first; loading without it would bring level 1 back
            // unsaved.
            Tree.NotifyQuitRequest();
            Load(C.GetScenePath(1));
        }
    }
}
