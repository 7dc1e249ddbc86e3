/*
 * Exercises the game end to end through the GameTest helpers, which boot the game, load scenes,
 * tap areas and read saved settings. Covers the first start, a restart with changed settings,
 * saving and restoring a level, and opening the bonus page from the main menu.
 */
using Godot;
using lanraro.scripts.autoload;
using lanraro.scripts.fragments;
using lanraro.scripts.logic;
using lanraro.scripts.logic.types.item;
using lanraro.scripts.scenes;
using Xunit;

namespace lanraro.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void TheStartReachesTheMainMenuWithTheDefaultsStoredAndMusicPlaying()
        {
            Start();

            Assert.IsType<MainMenu>(Tree.CurrentScene);
            Assert.Equal(TranslationServer.GetLocale(), Disk.Retrieve(C.GameSection, C.UserSelectedLocale));
            Assert.True(Disk.HasSectionKey(C.GameSection, C.UserConsentObtained));
            Assert.Equal(C.PlatformInfo.InitialLevels, C.GetAvailableLevels());
            var music = Tree.Root.GetNode<MusicPlayer>(C.MusicPath);
            Assert.True(music.Playing);
            Assert.Equal(C.BackgroundMusicTrackPath, music.Stream.ResourcePath);
        }

        [Fact]
        public void ASecondStartKeepsWhatChangedAndAnOffSettingMutesItsBus()
        {
            Start();
            Disk.Save(C.GameSection, C.UserSelectedLocale, "fr");
            // SetLevels(4) followed by index 3 checks the fourth level, since the list is
            // zero-based.
            SetLevels(4);
            Disk.Save(C.AudioSection, C.MusicKey, false);

            Start();
            Assert.Equal("fr", TranslationServer.GetLocale());
            Assert.Equal(Level.Unlocked, C.GetAvailableLevels()[3]);
            // Only the music bus should be muted; the sound bus keeps its default and stays
            // audible.
            Assert.True(Muted(C.MusicBus));
            Assert.False(Muted(C.SoundBus));
        }

        [Fact]
        public void LeavingALevelSavesItEnteringRestoresItAndLeavingItCompletedDeletesIt()
        {
            Start();
            Load(C.GetScenePath(1));
            // Picking up the key changes the level state, so the save has something to restore.
            Tap(KeyArea);
            Load(C.PlatformInfo.MainMenuPath, saveLevel: true);
            Assert.True(Saved(1));

            Load(C.GetScenePath(1));
            // After restoring, the key is hidden from the door and the inventory holds a regular
            // item.
            Assert.False(Node<CanvasItem>("NavigationDirector/Main/MainDoorClosed/Key").Visible);
            Assert.IsType<RegularItem>(Node<Slot>("InventoryDirector/Slot1").Item);

            // Finishing the level removes its save instead of keeping it.
            Load(C.PlatformInfo.MainMenuPath, saveLevel: true, levelComplete: true);
            Assert.False(Saved(1));
        }

        [Fact]
        public void ARequestForTheBonusPageOpensItOnTheMainMenu()
        {
            Start();
            Load(C.PlatformInfo.MainMenuPath, navToBonus: true);
            Assert.True(Node<Control>("BonusPage").Visible);
            Assert.False(Node<Control>("HomePage").Visible);
        }
    }
}
