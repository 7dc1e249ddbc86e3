/*
 * Startup node that fills in missing saved settings before any screen reads them, then starts the
 * background music and loads the main menu. The locale is stored from the system only when absent.
 * It is then always applied from disk, so a saved choice wins.
 */
using Godot;
using lanraro.scripts.autoload;
using lanraro.scripts.autoload.preloader;

namespace lanraro.scripts.scenes
{
	public class EntryPoint : Node
	{
		public override void _Ready()
		{
			if (Disk.HasSectionKey("GameSection", "Locale") == false)
				Disk.Save("GameSection", "Locale", TranslationServer.GetLocale());
			TranslationServer.SetLocale(Disk.Retrieve("GameSection", "Locale") as string);

			if (Disk.HasSectionKey("GameSection", "UserConsentObtained") == false)
				Disk.Save("GameSection", "UserConsentObtained", false);

			var musicPlayer = GetNode<MusicPlayer>("/root/MusicPlayer");
			var stream = ResourceLoader.Load<AudioStreamSample>("res://assets/audio/background_music.wav");
			musicPlayer.SetAndPlay(stream);

			SetLevelProgressDefaults();

			GetNode<Preloader>("/root/Preloader").LoadScene(C.PlatformInfo.MainMenuPath);
		}

		/// <summary>
		/// Writes the initial level states only when the key is missing, so existing progress is
		/// never overwritten.
		/// </summary>
		private static void SetLevelProgressDefaults()
		{
			if (Disk.HasSectionKey("GameSection", "LevelsStatesKey") == true)
				return;

			Disk.Save("GameSection", "LevelsStatesKey", C.PlatformInfo.InitialLevels);
		}
	}
}
