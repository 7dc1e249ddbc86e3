using Godot;
using lanraro.scripts.autoload;
using lanraro.scripts.scenes;
using Xunit;

namespace lanraro.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void TheStartReachesTheMainMenuWithTheDefaultsStoredAndMusicPlaying()
        {
            var tree = Start();

            Assert.IsType<MainMenu>(tree.CurrentScene);
            Assert.Equal(TranslationServer.GetLocale(), Disk.Retrieve(C.GameSection, C.UserSelectedLocale));
            Assert.True(Disk.HasSectionKey(C.GameSection, C.UserConsentObtained));
            Assert.Equal(C.PlatformInfo.InitialLevels, C.GetAvailableLevels());
            var music = tree.Root.GetNode<MusicPlayer>(C.MusicPath);
            Assert.True(music.Playing);
            Assert.Equal(C.BackgroundMusicTrackPath, music.Stream.ResourcePath);
        }
    }
}
