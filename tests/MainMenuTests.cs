/*
 * Drives the main menu scene by tapping node paths and checks how it reflects stored progress and
 * settings. The checks cover the resume button's label and target, page-by-page back navigation
 * with click sounds, audio toggles that change both the stored setting and the bus mute, language
 * confirmation, level tiles, font size by locale, and drag scrolling of the language list.
 * Progress is set through SetLevels or by saving a level, and stored values are read back through
 * Disk.
 */
using System.Linq;
using Godot;
using lanraro.Host;
using lanraro.scripts.autoload;
using lanraro.scripts.fragments;
using lanraro.scripts.scenes;
using Xunit;

namespace lanraro.Tests
{
    public class MainMenuTests : GameTest
    {
        private const string Other = "OptionsPage/HBoxContainer/VBoxContainerOther/";
        private const string Confirm = "OptionsPage/HBoxContainer/VBoxContainerOther2/ConfirmButton";
        private const string Languages = "OptionsPage/HBoxContainer/VBoxContainerOther2/LanguageList";
        private const string Tiles = "LevelSelectPage/VBoxContainer/Levels/";

        /// <summary>
        /// Reloads the menu before reading, so the label reflects the current stored progress and
        /// saves.
        /// </summary>
        private string ResumeLabel()
        {
            Load(C.PlatformInfo.MainMenuPath);
            return Node<Button>(Buttons + "ResumeButton").Text;
        }

        [Fact]
        public void TheResumeLabelSaysNewGameOnlyWithoutProgressOrSave()
        {
            Start();
            Assert.Equal("NEW_GAME", ResumeLabel());
            Load(C.GetScenePath(1));
            // Loading the menu with saveLevel true keeps level 1's save, which turns the label to
            // RESUME.
            Load(C.PlatformInfo.MainMenuPath, saveLevel: true);
            Assert.Equal("RESUME", Node<Button>(Buttons + "ResumeButton").Text);

            // With that save file gone, the test shows that SetLevels(15) still yields NEW_GAME
            // while SetLevels(2) yields RESUME.
            new Directory().Remove("user://saga1");
            SetLevels(15);
            Assert.Equal("NEW_GAME", ResumeLabel());
            SetLevels(2);
            Assert.Equal("RESUME", ResumeLabel());
        }

        [Fact]
        public void ResumeOpensTheLastUnlockedLevelAndLevelOneInPlaceOfFifteenWithoutItsSave()
        {
            Start();
            // After SetLevels(3), Resume opens level 3. After SetLevels(15) it opens level 1
            // instead, because level 15 has no save.
            SetLevels(3);
            ResumeLabel();
            Tap(Buttons + "ResumeButton");
            Assert.Equal(C.GetScenePath(3), Tree.CurrentScene.Filename);

            SetLevels(15);
            ResumeLabel();
            Tap(Buttons + "ResumeButton");
            Assert.Equal(C.GetScenePath(1), Tree.CurrentScene.Filename);
        }

        [Fact]
        public void BackGoesPageByPageClicksAndNeverLeavesTheHomePage()
        {
            Start();
            var clicks = PrintedBy(() =>
            {
                Tap(Buttons + "OptionsButton");
                Tap(Other + "HowToButton");
            });
            // Splitting on the click marker yields one piece more than the number of matches. For
            // example, "a X b X c" gives 3 pieces, which means 2 clicks, one per tap.
            Assert.Equal(2, clicks.Split("[sound] menu_click.wav on Sound").Length - 1);
            Assert.True(Node<Control>("OptionsPageHelp").Visible);

            Tap("BackButton");
            Assert.True(Node<Control>("OptionsPage").Visible);
            Assert.True(Node<Control>("BackButton").Visible);
            Tap("BackButton");
            Assert.True(Node<Control>("HomePage").Visible);
            Assert.False(Node<Control>("BackButton").Visible);

            // The back button is hidden on the home page, so pressed is emitted directly; the home
            // page must stay visible.
            Node<BaseButton>("BackButton").EmitSignal("pressed");
            Assert.True(Node<Control>("HomePage").Visible);
        }

        [Fact]
        public void AnOptionsToggleFlipsTheStoredSettingAndTheBusMute()
        {
            Start();
            Tap(Buttons + "OptionsButton");
            Tap(Other + "MusicButton");
            // Two taps flip the stored music setting to false and back to true, and the bus mute
            // follows each time.
            Assert.Equal(false, Disk.Retrieve(C.AudioSection, C.MusicKey));
            Assert.True(Muted(C.MusicBus));
            Tap(Other + "MusicButton");
            Assert.Equal(true, Disk.Retrieve(C.AudioSection, C.MusicKey));
            Assert.False(Muted(C.MusicBus));
        }

        [Fact]
        public void ConfirmingALanguageStoresAndSetsTheLocaleOfTheItemChosenAndNothingWithoutOne()
        {
            Start();
            Tap(Buttons + "OptionsButton");
            var list = Node<ItemList>(Languages);
            // French is found by its display name, because the list shows names and not codes.
            var french = Enumerable.Range(0, list.GetItemCount())
                .First(i => list.GetItemText(i) == TranslationServer.GetLocaleName("fr"));
            Assert.Null(Program.Select(Tree, Languages, french));
            Tap(Confirm);
            Assert.Equal("fr", Disk.Retrieve(C.GameSection, C.UserSelectedLocale));
            Assert.Equal("fr", TranslationServer.GetLocale());

            // After the menu reloads nothing is selected, so Confirm must leave the locale at de
            // and the stored fr untouched.
            TranslationServer.SetLocale("de");
            Load(C.PlatformInfo.MainMenuPath);
            Assert.Empty(Node<ItemList>(Languages).GetSelectedItems());
            Node<BaseButton>(Confirm).EmitSignal("pressed");
            Assert.Equal("de", TranslationServer.GetLocale());
            Assert.Equal("fr", Disk.Retrieve(C.GameSection, C.UserSelectedLocale));
        }

        [Fact]
        public void ATileLoadsItsUnlockedLevelOpensTheBonusPageWhenLockedAsBonusAndElseDoesNothing()
        {
            Start();
            Tap(Buttons + "LevelSelectButton");
            // Godot gives duplicate sibling names the form @ChooseLevelItem@N, so the first tile
            // keeps the plain name. The tile whose Nr reads "2" is level 2's, and it is locked.
            Assert.Equal("2", Node<Label>(Tiles + "@ChooseLevelItem@2/Nr").Text);
            Assert.True(Node<CanvasItem>(Tiles + "@ChooseLevelItem@2/Lock").Visible);
            Assert.False(Node<CanvasItem>(Tiles + "ChooseLevelItem/Lock").Visible);

            Tap(Tiles + "@ChooseLevelItem@2/Image/TouchArea");
            Assert.True(Node<Control>("LevelSelectPage").Visible);
            // A locked level-2 tile leaves the page unchanged, while the locked tile 16 opens the
            // bonus page.
            Tap(Tiles + "@ChooseLevelItem@16/Image/TouchArea");
            Assert.True(Node<Control>("BonusPage").Visible);
            Tap("BackButton");
            Tap(Tiles + "ChooseLevelItem/Image/TouchArea");
            Assert.Equal(C.GetScenePath(1), Tree.CurrentScene.Filename);
        }

        [Fact]
        public void TheFontSizeFollowsTheLocalesItNamesAndADragScrollsTheLanguageList()
        {
            Start();
            var font = new FontSizeChanger();
            TranslationServer.SetLocale("zh_TW");
            font.SetupLocalToScene();
            Assert.Equal(25, font.Size);
            TranslationServer.SetLocale("de");
            font.SetupLocalToScene();
            Assert.Equal(25, font.Size);

            Tap(Buttons + "OptionsButton");
            // Dragging by -30 moves the list's vertical scroll to 30. Drag returning null is also
            // asserted.
            Assert.Null(Program.Drag(Tree, Languages, -30));
            Assert.Equal(30, Node<ItemList>(Languages).GetVScroll().Value);
        }
    }
}
