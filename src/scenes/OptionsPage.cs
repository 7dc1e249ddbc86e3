/*
 * Handles the options page, which has two audio toggles and a language picker. Each toggle starts
 * pressed when its stored AudioSection flag is false. Each toggle event flips that flag on disk
 * and passes the old value to the bound player's MuteBus. The language list is filled from the
 * TranslationServer's loaded locales, with each locale code kept as item metadata. Selecting an
 * item enables the confirm box with a question, and pressing the box saves the locale under
 * GameSection and applies it.
 */
using Godot;
using lanraro.scripts.autoload;
using lanraro.scripts.fragments;
using lanraro.scripts.logic;

namespace lanraro.scripts.scenes
{
    public class OptionsPage : MarginContainer
    {
        private Button _musicButton;
        private Button _soundButton;
        private CheckBox _confirmButton;
        private ItemListScroll _languageList;
        private Texture _confirmIcon;

        public override void _Ready()
        {
            _musicButton = GetNode<Button>("HBoxContainer/VBoxContainerOther/MusicButton");
            _soundButton = GetNode<Button>("HBoxContainer/VBoxContainerOther/SoundFXButton");
            _confirmButton = GetNode<CheckBox>("HBoxContainer/VBoxContainerOther2/ConfirmButton");
            _languageList = GetNode<ItemListScroll>("HBoxContainer/VBoxContainerOther2/LanguageList");
            _confirmIcon = ResourceLoader.Load<Texture>("res://assets/graphics/textures/bought_icon.png");

            // This runs before the toggled signals are connected, so setting Pressed here does not
            // reach ButtonToggled and flip the stored flags.
            SetInitialPressedState("MusicKey", _musicButton);
            SetInitialPressedState("SoundKey", _soundButton);
            _musicButton.Connect("toggled", this, nameof(ButtonToggled), new Godot.Collections.Array { "MusicKey", GetNode<MusicPlayer>("/root/MusicPlayer") });
            _soundButton.Connect("toggled", this, nameof(ButtonToggled), new Godot.Collections.Array { "SoundKey", GetNode<SoundPlayer>("/root/SoundPlayer") });
            
            _confirmButton.Connect("pressed", this, nameof(ChangeLanguage));
            _confirmButton.Disabled = true;
            _languageList.Connect("item_selected", this, nameof(ChangeConfirmButtonState));
            
            PopulateLanguageList();
        }
        
        public void ChangeConfirmButtonState(int index)
        {
            _confirmButton.Disabled = false;
            // Selecting "English", for example, shows "English?" and unpresses the box until the
            // choice is confirmed.
            _confirmButton.Text = _languageList.GetItemText(index) + "?";
            _confirmButton.Pressed = false;
        }

        private void PopulateLanguageList()
        {
            var locales = TranslationServer.GetLoadedLocales();
            var currentLocale = TranslationServer.GetLocale();

            for (var i = 0; i < locales.Count; i++)
            {
                var icon = GD.Load<Texture>($"res://assets/translations/icons/{locales[i].ToString().ToLower()}_icon.png");
                var localeName = TranslationServer.GetLocaleName(locales[i].ToString());
                _languageList.AddItem(localeName, null, true);
                // Metadata and icon are set by index i right after AddItem, while indices still
                // follow the locale order. SortItemsByText later moves each item together with its
                // metadata.
                _languageList.SetItemMetadata(i, locales[i].ToString());
                _languageList.SetItemIcon(i, icon);
                
                // Contains lets a locale such as "en" match a current locale "en_US". Each match
                // selects its item and sets the confirm text, so the last match decides the text.
                if (currentLocale.Contains(locales[i].ToString()))
                {
                    _languageList.Select(i);
                    _confirmButton.Text = localeName;
                }
            }
            _languageList.SortItemsByText();
            _languageList.EnsureCurrentIsVisible();
        }
        
        private void ChangeLanguage()
        {
            var indexes = _languageList.GetSelectedItems();
            // With nothing selected there is no locale to apply.
            if (indexes.Length == 0) return;
            
            _confirmButton.Text = _languageList.GetItemText(indexes[0]);
            _confirmButton.Disabled = true;
            _confirmButton.Pressed = true;
            // The locale code comes from metadata rather than the displayed name, so it still
            // matches after sorting.
            var newLocale = _languageList.GetItemMetadata(indexes[0]) as string;
            Disk.Save("GameSection", "Locale", newLocale);
            TranslationServer.SetLocale(newLocale);
        }
        
        private static void SetInitialPressedState(string key, Button button)
        {
            var setting = Disk.Retrieve("AudioSection", key);
            // Inverted: a stored false shows the button pressed, and a stored true shows it
            // unpressed.
            button.Pressed = !System.Convert.ToBoolean(setting);  
        }

        /// <summary>
        /// Flips the stored flag rather than using buttonPressed, so disk and mute state stay in step
        /// with each other; the old value is passed to MuteBus.
        /// </summary>
        private void ButtonToggled(bool buttonPressed, string key, AudioPlayer audioPlayer)
        {
            // The cast needs the stored value to be a bool. For example, a stored true is saved as
            // false and MuteBus receives true.
            var setting = (bool)Disk.Retrieve("AudioSection", key);
            Disk.Save("AudioSection", key, !setting);
            audioPlayer.MuteBus(setting);
        }
    }
}
