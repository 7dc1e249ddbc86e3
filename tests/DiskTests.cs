/*
 * Checks the Disk autoload's settings file. Values saved through Disk survive a new tree with a
 * new Disk, and the file holds no saved value as plain text. After Disk meets a file encrypted
 * with another pass, it gives null both for stored keys and for keys saved afterwards.
 */
using Godot;
using lanraro.scripts.autoload;
using Xunit;

namespace lanraro.Tests
{
    public class DiskTests : GameTest
    {
        /// <summary>
        /// A new SceneTree with a new Disk stands for a restart; the old tree is dropped without
        /// quitting.
        /// </summary>
        private static void StartDisk() => new SceneTree().Root.AddChild(new Disk());

        [Fact]
        public void SettingsComeBackThroughTheEncryptedFileAfterARestart()
        {
            StartDisk();
            Assert.Equal(true, Disk.Retrieve(C.AudioSection, C.MusicKey));
            Disk.Save(C.AudioSection, C.MusicKey, false);
            Disk.Save(C.GameSection, C.UserSelectedLocale, "fr");
            Assert.DoesNotContain("fr", System.IO.File.ReadAllText(System.IO.Path.Combine(UserDir, "settings.cfg")));

            StartDisk();
            Assert.Equal(false, Disk.Retrieve(C.AudioSection, C.MusicKey));
            Assert.Equal("fr", Disk.Retrieve(C.GameSection, C.UserSelectedLocale));
        }

        [Fact]
        public void AFileWrittenUnderAnotherDeviceIdIsNotOpened()
        {
            var other = new ConfigFile();
            other.SetValue(C.AudioSection, C.MusicKey, true);
            other.SaveEncryptedPass(C.SettingsPath, "another-device");

            StartDisk();
            Assert.Null(Disk.Retrieve(C.AudioSection, C.MusicKey));
            Disk.Save(C.AudioSection, C.SoundKey, true);
            Assert.Null(Disk.Retrieve(C.AudioSection, C.SoundKey));
        }
    }
}
