/*
 * Solves each puzzle type by tapping its buttons inside a level built by EnterPuzzles. PuzzleArea
 * nodes in Room open puzzles: those marked local are placed under Main, and the others under the
 * Puzzles node, where they start hidden. Every area has the Opened view, and Opened reports that
 * view's visibility, which is how each test sees a solve. Colours, heights, digits and letters
 * advance one step per tap and wrap, and the test steps are counted against the configured
 * solutions. The last test changes every puzzle, reloads, and checks that each state is restored.
 */
using System.Linq;
using Godot;
using lanraro.scripts.autoload;
using lanraro.scripts.logic.types.navigation;
using lanraro.scripts.puzzle;
using Xunit;
using static lanraro.Host.Scenes;

namespace lanraro.Tests
{
    public class PuzzleTests : LevelTest
    {
        private const string Main = "NavigationDirector/Main/";
        private static readonly Color Red = new Color(1, 0, 0), Green = new Color(0, 1, 0), Blue = new Color(0, 0, 1);

        /// <summary>
        /// Without child, each button is named prefix plus i and has text "A". With child, each
        /// button is named prefix, i and "Button", and holds the child built from prefix plus i.
        /// </summary>
        private static Node[] Row(string prefix, int count, System.Func<string, Node> child = null) =>
            Enumerable.Range(1, count).Select(i => child == null
                ? N<Button>(prefix + i).With(b => b.Text = "A")
                : (Node) N<Button>(prefix + i + "Button", child(prefix + i))).ToArray();

        /// <summary>
        /// The area is named after the puzzle plus "Area". IsLocalPuzzle tells whether the puzzle
        /// sits among the views or under Puzzles.
        /// </summary>
        private static PuzzleArea Area(string puzzle, bool local = false) => N<PuzzleArea>(puzzle + "Area").With(a =>
        {
            a.PuzzlePath = puzzle;
            a.IsLocalPuzzle = local;
            a.Views.Add("Opened");
        });

        /// <summary>
        /// The laptop puzzle's private fields are set by name: entered "AA" against solution "CA",
        /// with the letters cycling through "ABC".
        /// </summary>
        private void EnterPuzzles(int preConditions = 0) => Enter(() => new Node[]
        {
            View<Node2D>("Room", Area("Safe"), Area("Laptop"), Area("Tower"), Area("Stone", true), Area("Box", true),
                Area("Triangle", true), Area("Holes", true)),
            Hidden(View<Node2D>("Opened")),
            N<StoneNumberPuzzle>("Stone", Row("Letter", 4)).With(p => p.CorrectSolution = new[] {1, 0, 0, 0}),
            N<BoxColorsPuzzle>("Box", Row("Box", 4, n => N<Polygon2D>(n))).With(p =>
            {
                p.Colors = new[] {Red, Green, Blue};
                p.CorrectColors = new[] {1, 2, 0, 0};
            }),
            N<TriangleColorsPuzzle>("Triangle", Row("Triangle", 5, n => N<Polygon2D>(n))).With(p =>
            {
                p.Colors = new[] {Red, Green};
                p.CorrectColors = new[] {0, 0, 0, 0, 1};
            }),
            N<CorrectOrderPuzzle>("Holes", Enumerable.Range(1, 4).Select(i => (Node) N<TextureButton>("Hole" + i,
                Hidden(N<Sprite>("Mark")))).ToArray()).With(p => p.Set("UsableTool", Scene("Drill")))
        }, null, () => new Node[]
        {
            Safe(),
            Hidden(N<LaptopCodePuzzle>("Laptop", N<ColorRect>("Cancel"), N<HBoxContainer>("Container", Row("Letter", 2))).With(p =>
            {
                p.Set("SwitchCount", 2);
                p.Set("_correctSolution", "CA");
                p.Set("_lettersToSwitch", "ABC");
                p.Set("_enteredSolution", "AA");
                p.Set("_charColors", new Godot.Collections.Array<Color> {Red, Red});
            })),
            Hidden(N<TowerColorPuzzle>("Tower", N<ColorRect>("Cancel"), N<HBoxContainer>("Container",
                Enumerable.Range(1, 4).Select(i => (Node) N<Control>("Button" + i, N<Polygon2D>("Tower"))).ToArray())).With(p =>
            {
                p.MainColors = new[] {Red, Green, Blue, Red};
                // Sixteen entries give four per tower, matching the four towers and MainColors.
                p.ColorsSequence = new[] {0, 1, 2, 3, 1, 2, 3, 0, 2, 3, 0, 1, 3, 0, 1, 2};
                p.ColorPositionSolution = new[] {1, 0, 0, 0};
                p.HeightScaleSolution = new[] {0.75f, 1, 1, 1};
            }))
        });

        private void TapTimes(string path, int times)
        {
            for (var i = 0; i < times; i++) Tap(path);
        }

        private bool Opened => Node<CanvasItem>(Main + "Opened").Visible;

        [Fact]
        public void NumPadTakesItsCodeUpToItsLengthClearsAndSolvesOnlyWithoutPreconditions()
        {
            EnterPuzzles();
            var safe = Node<NumPadPuzzle>("Puzzles/Safe");
            safe.PreConditions = 1;
            Tap(Room + "SafeArea");
            Assert.True(safe.Visible);
            // Five digits are tapped, but the label keeps only "1234", the length of the code.
            // Enter fails while a precondition remains.
            foreach (var digit in "12345") Tap("Puzzles/Safe/Nr" + digit);
            Assert.Equal("1234", Node<Label>("Puzzles/Safe/Code").Text);
            Tap("Puzzles/Safe/Enter");
            Assert.False(safe.IsSolved);

            // Clear drops only the last digit: "1234" becomes "123", and 9 gives "1239", which is
            // wrong. After another Clear, 4 gives "1234", which solves the puzzle, hides it and
            // shows Opened.
            safe.PreConditions = 0;
            Tap("Puzzles/Safe/Clear");
            Tap("Puzzles/Safe/Nr9");
            Tap("Puzzles/Safe/Enter");
            Assert.False(safe.IsSolved);
            Tap("Puzzles/Safe/Clear");
            Tap("Puzzles/Safe/Nr4");
            Tap("Puzzles/Safe/Enter");
            Assert.True(safe.IsSolved);
            Assert.False(safe.Visible);
            Assert.True(Opened);
        }

        [Fact]
        public void LaptopCodeWrapsItsLettersAndSolvesOnItsCode()
        {
            EnterPuzzles();
            Tap(Room + "LaptopArea");
            // Letter2 cycles A to B to C and back to A in three taps. Letter1 needs two taps to
            // reach C, and "CA" matches the solution.
            TapTimes("Puzzles/Laptop/Container/Letter2", 3);
            Assert.Equal("A", Node<Button>("Puzzles/Laptop/Container/Letter2").Text);
            Tap("Puzzles/Laptop/Container/Letter1");
            Assert.False(Opened);
            Tap("Puzzles/Laptop/Container/Letter1");
            Assert.True(Node<LaptopCodePuzzle>("Puzzles/Laptop").IsSolved);
            Assert.True(Opened);
        }

        [Fact]
        public void TowerHeightsAndColoursWrapAndTheRightTowersSolveIt()
        {
            EnterPuzzles();
            Tap(Room + "TowerArea");
            var tower = Node<Polygon2D>("Puzzles/Tower/Container/Button2/Tower");
            // Each tap lowers the height by 0.25, so three taps go from 1 to 0.25. The fourth tap
            // wraps back to 1 and turns the tower Green. After 16 taps in all it is Red.
            TapTimes("Puzzles/Tower/Container/Button2", 3);
            Assert.Equal(0.25f, tower.Scale.y);
            Tap("Puzzles/Tower/Container/Button2");
            Assert.Equal(1f, tower.Scale.y);
            Assert.Equal(Green, tower.Color);
            TapTimes("Puzzles/Tower/Container/Button2", 12);
            Assert.Equal(Red, tower.Color);
            Assert.False(Opened);
            // One tap brings tower 1 to 0.75, which matches the first entry of
            // HeightScaleSolution, and the puzzle opens.
            Tap("Puzzles/Tower/Container/Button1");
            Assert.True(Opened);
        }

        [Fact]
        public void CancelHidesARevealedPuzzle()
        {
            EnterPuzzles();
            Tap(Room + "TowerArea");
            Tap("Puzzles/Tower/Cancel");
            Assert.False(Node<CanvasItem>("Puzzles/Tower").Visible);
            Tap(Room + "SafeArea");
            Tap("Puzzles/Safe/Cancel");
            Assert.False(Node<CanvasItem>("Puzzles/Safe").Visible);
        }

        [Fact]
        public void StoneNumberWrapsPastNineAndSolvesOnlyWithoutPreconditions()
        {
            EnterPuzzles();
            var stone = Node<StoneNumberPuzzle>(Main + "Stone");
            // Ten taps wrap the digit past 9 back to 0.
            TapTimes(Main + "Stone/Letter4", 10);
            Assert.Equal("0", Node<Button>(Main + "Stone/Letter4").Text);
            stone.PreConditions = 1;
            Tap(Main + "Stone/Letter1");
            Assert.False(stone.IsSolved);
            stone.PreConditions = 0;
            // Letter1 has had 11 taps by now, and 11 mod 10 gives 1, so the state is {1,0,0,0} and
            // the puzzle solves.
            TapTimes(Main + "Stone/Letter1", 10);
            Assert.True(stone.IsSolved);
            Assert.True(Opened);

            // A fresh puzzle added to the main menu solves on its own, without a level or an
            // Opened view.
            var outside = N<StoneNumberPuzzle>("Stone", Row("Letter", 4)).With(p => p.CorrectSolution = new[] {1, 0, 0, 0});
            Load(C.PlatformInfo.MainMenuPath);
            Tree.CurrentScene.AddChild(outside);
            Tap("Stone/Letter1");
            Assert.True(outside.IsSolved);
        }

        [Fact]
        public void BoxAndTriangleColoursWrapAndSolveOnTheirColours()
        {
            EnterPuzzles();
            // With three colours, three taps on Box3 wrap it to Red, index 0. Box1 at 1 and Box2
            // at 2 then complete {1,2,0,0}.
            TapTimes(Main + "Box/Box3Button", 3);
            Assert.Equal(Red, Node<Polygon2D>(Main + "Box/Box3Button/Box3").Color);
            Tap(Main + "Box/Box1Button");
            TapTimes(Main + "Box/Box2Button", 2);
            Assert.True(Node<BoxColorsPuzzle>(Main + "Box").IsSolved);
            Assert.True(Opened);

            // One tap on Triangle5 gives {0,0,0,0,1}.
            Tap(Main + "Triangle/Triangle5Button");
            Assert.True(Node<TriangleColorsPuzzle>(Main + "Triangle").IsSolved);
        }

        [Fact]
        public void CorrectOrderTakesHolesOnlyWithItsToolAndAWrongOrderResetsThem()
        {
            EnterPuzzles();
            Inv.AddItem(Regular("Drill"));
            // Without the drill selected from slot 1, tapping a hole leaves its mark hidden.
            Tap(Main + "Holes/Hole1");
            Assert.False(Node<CanvasItem>(Main + "Holes/Hole1/Mark").Visible);

            Tap("InventoryDirector/Slot1");
            // The wrong order 2,1,3,4 resets every mark, and the right order 1,2,3,4 solves the
            // puzzle.
            foreach (var hole in "2134") Tap(Main + "Holes/Hole" + hole);
            Assert.All(Enumerable.Range(1, 4), i => Assert.False(Node<CanvasItem>(Main + $"Holes/Hole{i}/Mark").Visible));
            foreach (var hole in "1234") Tap(Main + "Holes/Hole" + hole);
            Assert.True(Node<CorrectOrderPuzzle>(Main + "Holes").IsSolved);
            Assert.True(Opened);
        }

        [Fact]
        public void EachPuzzlesStateComesBackAfterASaveAndALoad()
        {
            EnterPuzzles();
            Tap(Room + "SafeArea");
            Tap("Puzzles/Safe/Nr7");
            Tap("Puzzles/Safe/Cancel");
            Tap(Room + "LaptopArea");
            Tap("Puzzles/Laptop/Container/Letter2");
            Tap("Puzzles/Laptop/Cancel");
            Tap(Room + "TowerArea");
            Tap("Puzzles/Tower/Container/Button3");
            Tap(Main + "Stone/Letter2");
            Tap(Main + "Box/Box4Button");
            TapTimes(Main + "Triangle/Triangle1Button", 1);
            // The solved flag is set directly to check that it is persisted.
            Node<CorrectOrderPuzzle>(Main + "Holes").IsSolved = true;

            // The Tower is left open without Cancel, so it must still be visible after the reload.
            Reload();
            Assert.Equal("7", Node<Label>("Puzzles/Safe/Code").Text);
            Assert.Equal("B", Node<Button>("Puzzles/Laptop/Container/Letter2").Text);
            Assert.True(Node<CanvasItem>("Puzzles/Tower").Visible);
            // One tap on Button3 set its height to 0.75.
            Assert.Equal(0.75f, Node<Polygon2D>("Puzzles/Tower/Container/Button3/Tower").Scale.y);
            Assert.Equal("1", Node<Button>(Main + "Stone/Letter2").Text);
            Assert.Equal(Green, Node<Polygon2D>(Main + "Box/Box4Button/Box4").Color);
            Assert.Equal(Green, Node<Polygon2D>(Main + "Triangle/Triangle1Button/Triangle1").Color);
            Assert.True(Node<CorrectOrderPuzzle>(Main + "Holes").IsSolved);
        }
    }
}
