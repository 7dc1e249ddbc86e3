/*
 * In-level overlay with an options dialog and a help dialog. The opener buttons are wired once in
 * _Ready. Each dialog's inner buttons are connected when it pops up and disconnected in its
 * popup_hide handler, so connections do not build up across repeated opens. Audio toggles flip a
 * boolean in the AudioSection on disk and mute the matching player. Navigation goes through the
 * Preloader autoload together with the parent LevelManager.
 */
using Godot;
using lanraro.scripts.autoload;
using lanraro.scripts.autoload.preloader;
using lanraro.scripts.fragments;
using lanraro.scripts.logic;
using Convert = System.Convert;
using GodotArray = Godot.Collections.Array;

namespace lanraro.scripts.scenes
{
	public sealed class InGameMenu : Node
	{
		private TextureButtonWithSound OpenOptions;
		private WindowDialog OptionsDialog;
		private ButtonWithSound ToggleSound;
		private ButtonWithSound ToggleMusic;
		private ButtonWithSound NavMainMenu;
		private ButtonWithSound NavToBonus;
		private ButtonWithSound OpenHelp;
		private WindowDialog HelpDialog;
		private ButtonWithSound OpenWalkthrough;
		private ButtonWithSound ResumeGame;

		public override void _Ready()
		{
			OpenOptions = GetNode<TextureButtonWithSound>("OpenOptions");
			OptionsDialog = GetNode<WindowDialog>("OptionsDialog");

			ToggleSound = GetNode<ButtonWithSound>("OptionsDialog/Container/VBox/ToggleSound");
			ToggleMusic = GetNode<ButtonWithSound>("OptionsDialog/Container/VBox/ToggleMusic");
			NavMainMenu = GetNode<ButtonWithSound>("OptionsDialog/Container/VBox/NavMainMenu");
			// Optional node: scenes without a bonus button get null, and every later use goes
			// through ?.
			NavToBonus = GetNodeOrNull<ButtonWithSound>("OptionsDialog/Container/VBox/NavToBonus");

			OpenHelp = GetNode<ButtonWithSound>("OpenHelp");
			HelpDialog = GetNode<WindowDialog>("HelpDialog");
			OpenWalkthrough = GetNode<ButtonWithSound>("HelpDialog/Container/VBox/OpenWalkthrough");
			ResumeGame = GetNode<ButtonWithSound>("HelpDialog/Container/VBox/ResumeGame");

			OpenOptions.Connect("pressed", this, "OpenOptionsMenu");
			OpenHelp.Connect("pressed", this, "OpenHelpMenu");
		}

		private void OpenOptionsMenu()
		{
			OptionsDialog.Popup_();
			OptionsDialog.Connect("popup_hide", this, "CloseOptionsMenu");

			// Pressed states are set before the toggled handlers are connected, so this
			// initialisation does not flip any saved setting.
			SetInitialPressedState("MusicKey", ToggleMusic);
			SetInitialPressedState("SoundKey", ToggleSound);

			// Bound values are appended after the signal's own pressed flag, so the handler
			// receives (pressed, key, player).
			ToggleMusic.Connect("toggled", this, "ButtonToggledOptions",
				new GodotArray {"MusicKey", GetNode<MusicPlayer>("/root/MusicPlayer")});
			ToggleSound.Connect("toggled", this, "ButtonToggledOptions",
				new GodotArray {"SoundKey", GetNode<SoundPlayer>("/root/SoundPlayer")});
			// The bound bool tells the main menu whether to open on its bonus page.
			NavMainMenu.Connect("pressed", this, "LoadMainMenu", new GodotArray {false});
			NavToBonus?.Connect("pressed", this, "LoadMainMenu", new GodotArray {true});
		}

		private void CloseOptionsMenu()
		{
			OptionsDialog.Disconnect("popup_hide", this, "CloseOptionsMenu");

			ToggleMusic.Disconnect("toggled", this, "ButtonToggledOptions");
			ToggleSound.Disconnect("toggled", this, "ButtonToggledOptions");
			NavMainMenu.Disconnect("pressed", this, "LoadMainMenu");
			NavToBonus?.Disconnect("pressed", this, "LoadMainMenu");
		}

		private void LoadMainMenu(bool initialPageBonus = false) => GetNode<Preloader>("/root/Preloader")
			.LoadScene(C.PlatformInfo.MainMenuPath, GetParent<LevelManager>(), navToBonus: initialPageBonus);

		private static void SetInitialPressedState(string key, Button button)
		{
			object setting = Disk.Retrieve("AudioSection", key);
			// The button shows the inverse of the saved flag. For example, a stored MusicKey of
			// true gives Pressed false.
			button.Pressed = !Convert.ToBoolean(setting);
		}

		// This method does not reference ButtonWithSound as parameter
		// because it breaks when Export on HTML5
		// error: ‘using’ with type 'fragments.ButtonWithSound' used but not declared
		private void ButtonToggledOptions(bool buttonPressed, string key, AudioPlayer audioPlayer)
		{
			// buttonPressed is ignored and the stored flag is inverted instead. A stored true is
			// saved as false and MuteBus receives true.
			var onStatus = (bool) Disk.Retrieve("AudioSection", key);
			Disk.Save("AudioSection", key, !onStatus);

			audioPlayer.MuteBus(onStatus);
		}

		private void OpenHelpMenu()
		{
			HelpDialog.Popup_();
			HelpDialog.Connect("popup_hide", this, "CloseHelpMenu");

			OpenWalkthrough.Connect("pressed", this, "OpenUrl");
			// ResumeGame calls hide on the dialog directly, which emits popup_hide and so runs
			// CloseHelpMenu.
			ResumeGame.Connect("pressed", HelpDialog, "hide");
		}

		private void CloseHelpMenu()
		{
			HelpDialog.Disconnect("popup_hide", this, "CloseHelpMenu");

			OpenWalkthrough.Disconnect("pressed", this, "OpenUrl");
			ResumeGame.Disconnect("pressed", HelpDialog, "hide");
		}

		private void OpenUrl()
		{
			var levelNumber = GetParent<LevelManager>().CurrentLevelNr;
			// Level numbers start at 1, so level 3 reads index 2. A null link array passes a null
			// url on to ShowRewarded.
			var url = C.BaseInfo.WalkthroughLinks?[levelNumber - 1];
			GetNode<MonetizationManager>("/root/MonetizationManager").Ads.ShowRewarded(url);
		}
	}
}
