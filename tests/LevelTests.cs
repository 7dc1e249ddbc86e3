/*
 * Runs real level scenes and checks what a level does around its puzzles. Each test starts the
 * game, loads levels by number through C.GetScenePath, and taps node paths. Several tests compare
 * the printed output captured by PrintedBy against markers for ads, shell opens and errors.
 * Covered areas are level unlocking, the exit door and its ad, the one-time rating dialog, saving
 * on quit, and the options and help dialogs of the in-game menu.
 */
using Godot;
using lanraro.scripts.autoload;
using lanraro.scripts.fragments;
using lanraro.scripts.logic;
using lanraro.scripts.scenes;
using Xunit;

namespace lanraro.Tests
{
    public class LevelTests : GameTest
    {
        private const string OptionsBox = "InGameMenu/OptionsDialog/Container/VBox/";
        private const string HelpBox = "InGameMenu/HelpDialog/Container/VBox/";
        private const string RateBox = "RateDialog/Container/VBox/";

        /// <summary>
        /// Taps KeyArea, slot 1, the closed door and then ExitLevel in that order, and returns the
        /// output printed along the way so callers can look for the rewarded-ad marker.
        /// </summary>
        private string Exit() => PrintedBy(() =>
        {
            Tap(KeyArea);
            Tap("InventoryDirector/Slot1");
            Tap("NavigationDirector/Main/MainDoorClosed/Door");
            Tap(ExitLevel);
        });

        [Fact]
        public void ALevelTakesItsNumberFromItsSceneFileAndEnteringUnlocksIt()
        {
            Start();
            Load(C.GetScenePath(5));
            // Level 5's number comes from its scene path, and index 4 of the available levels
            // (zero-based) is level 5.
            Assert.Equal(5, ((LevelManager) Tree.CurrentScene).CurrentLevelNr);
            Assert.Equal(Level.Unlocked, C.GetAvailableLevels()[4]);
        }

        [Fact]
        public void TheExitDoorLeadsOnWithARewardedAdOnlyIntoTheLevelsNamed()
        {
            Start();
            Load(C.GetScenePath(1));
            // Leaving level 1 shows no rewarded ad, but leaving level 2 does. Each exit lands on
            // the next level's scene.
            Assert.DoesNotContain("_on_AdMob_rewarded_ad_opened", Exit());
            Assert.Equal(C.GetScenePath(2), Tree.CurrentScene.Filename);
            Assert.Contains("_on_AdMob_rewarded_ad_opened", Exit());
            Assert.Equal(C.GetScenePath(3), Tree.CurrentScene.Filename);

            // Leaving level 15 ends on the bonus page, and leaving level 16 ends on the ending
            // scene.
            Load(C.GetScenePath(15));
            Exit();
            Assert.True(Node<Control>("BonusPage").Visible);

            Load(C.GetScenePath(16));
            Exit();
            Assert.IsType<EndingPage>(Tree.CurrentScene);
        }

        [Fact]
        public void TheRatingDialogShowsOnLevelFourOnlyAndOnce()
        {
            Start();
            Load(C.GetScenePath(3));
            // The dialog is absent on level 3 and visible on the first visit to level 4. A second
            // load of level 4 has none.
            Assert.Null(Tree.CurrentScene.GetNodeOrNull("RateDialog"));
            Load(C.GetScenePath(4));
            Assert.True(Node<RateDialog>("RateDialog").Visible);
            Load(C.GetScenePath(4));
            Assert.Null(Tree.CurrentScene.GetNodeOrNull("RateDialog"));
        }

        [Fact]
        public void RateNowOpensTheStorePageAndEitherButtonFreesTheDialog()
        {
            Start();
            Load(C.GetScenePath(4));
            var dialog = Node<RateDialog>("RateDialog");
            // Both buttons free the dialog, checked through IsInstanceValid on the old reference.
            // Only RateNow prints a shell open with the store URL.
            Assert.Contains("[shell_open] " + C.PlatformInfo.StoreUrl, PrintedBy(() => Tap(RateBox + "RateNow")));
            Assert.False(Object.IsInstanceValid(dialog));

            // The first dialog is already freed, so a new one is instanced from the rating scene
            // to test MaybeLater.
            Tree.CurrentScene.AddChild(ResourceLoader.Load<PackedScene>(C.RatingScenePath).Instance());
            dialog = Node<RateDialog>("RateDialog");
            Assert.DoesNotContain("[shell_open]", PrintedBy(() => Tap(RateBox + "MaybeLater")));
            Assert.False(Object.IsInstanceValid(dialog));
        }

        [Fact]
        public void AQuitRequestSavesTheLevelThenQuits()
        {
            Start();
            Load(C.GetScenePath(1));
            Tap(KeyArea);
            Tree.NotifyQuitRequest();
            // Tapping KeyArea first makes level 1 carry progress for Saved(1) to find.
            Assert.True(Saved(1));
            Assert.True(Tree.QuitRequested);
        }

        [Fact]
        public void TheOptionsDialogOpensAgainAfterClosingAndItsTogglesFlipOncePerTap()
        {
            Start();
            Load(C.GetScenePath(1));
            Tap("InGameMenu/OpenOptions");
            // Hiding the dialog directly and reopening it must print no ERROR and must leave it
            // visible.
            Node<WindowDialog>("InGameMenu/OptionsDialog").Hide();
            Assert.DoesNotContain("ERROR", PrintedBy(() => Tap("InGameMenu/OpenOptions")));
            Assert.True(Node<WindowDialog>("InGameMenu/OptionsDialog").Visible);

            Tap(OptionsBox + "ToggleSound");
            // One tap stores false for sound and mutes the sound bus, so the toggle flips exactly
            // once per tap.
            Assert.Equal(false, Disk.Retrieve(C.AudioSection, C.SoundKey));
            Assert.True(Muted(C.SoundBus));
        }

        [Fact]
        public void TheOptionsDialogLeadsToTheMainMenuAndItsBonusPage()
        {
            Start();
            Load(C.GetScenePath(1));
            Tap("InGameMenu/OpenOptions");
            Tap(OptionsBox + "NavMainMenu");
            Assert.True(Node<Control>("HomePage").Visible);
            // Going to the main menu from the options dialog also saves the level.
            Assert.True(Saved(1));

            Load(C.GetScenePath(1));
            Tap("InGameMenu/OpenOptions");
            Tap(OptionsBox + "NavToBonus");
            Assert.True(Node<Control>("BonusPage").Visible);
        }

        [Fact]
        public void TheHelpDialogOpensTheCurrentLevelsWalkthroughAndResumeClosesIt()
        {
            Start();
            Load(C.GetScenePath(2));
            Tap("InGameMenu/OpenHelp");
            // On level 2 the walkthrough link is WalkthroughLinks[1], so the index is the level
            // number minus one.
            Assert.Contains("[shell_open] " + C.BaseInfo.WalkthroughLinks[1], PrintedBy(() => Tap(HelpBox + "OpenWalkthrough")));
            Tap(HelpBox + "ResumeGame");
            Assert.False(Node<WindowDialog>("InGameMenu/HelpDialog").Visible);
        }
    }
}
