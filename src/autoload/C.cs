using Godot;
using Newtonsoft.Json;
using lanraro.scripts.logic;
using lanraro.scripts.platform;
using System.Collections.Generic;
using System.Text;

namespace lanraro.scripts.autoload
{
    public class C : Node
    {
        /// <summary>
        /// Null until ParseConfiguration succeeds; it holds the configuration section chosen by the
        /// store named in BaseInfo.
        /// </summary>
        public static PlatformInfo PlatformInfo;
        public static BaseInfo BaseInfo;

        /// <summary>
        /// Encrypted settings file managed by Disk.
        /// </summary>
        public const string SettingsPath = "user://settings.cfg";
        public const string RatingScenePath = "res://fragments/RateDialog.tscn";
        public const string BasePath = "/root/Level/";
        public const string PuzzlesPath = "/root/Level/Puzzles/";
        public const string NavigationBasePath = "/root/Level/NavigationDirector/";
        /// <summary>
        /// Resolves to "/root/Level/NavigationDirector/Main/MainDoorOpen/ExitLevel".
        /// </summary>
        public const string ExitLevelPath = NavigationBasePath + "Main/MainDoorOpen/" + "ExitLevel";
        public const string NavDirectorPath = "/root/Level/NavigationDirector";
        public const string NavigationMainPath = NavigationBasePath + "Main";
        public const string PreloaderPath = "/root/Preloader";
        public const string MusicPath = "/root/MusicPlayer";
        public const string SoundPath = "/root/SoundPlayer";
        public const string MoneyPath = "/root/MonetizationManager";

        public const string BackgroundMusicTrackPath = "res://assets/audio/background_music.wav";
        public const string ButtonClickSound = "res://assets/audio/menu_click.wav";
        public const string SelectSlotSound = "res://assets/audio/select_item.wav";
        public const string UnselectSlotSound = "res://assets/audio/deselect_item.wav";
        public const string CollectItemSound = "res://assets/audio/collect_item.wav";
        public const string NavigateToViewSound = "res://assets/audio/navigate_forward.wav";
        public const string NavigateBackSound = "res://assets/audio/navigate_back.wav";
        /// <summary>
        /// SoundPlayer assigns this to VolumeDb, so it is in decibels.
        /// </summary>
        public const int SoundDefaultVolume = -15;

        /// <summary>
        /// Group that persistable nodes such as Slot join.
        /// </summary>
        public const string PersistGroup = "SaveMe";
        public const string AudioSection = "AudioSection";
        public const string MusicKey = "MusicKey";
        public const string SoundKey = "SoundKey";
        public const string MusicBus = "Music";
        public const string SoundBus = "Sound";

        public const string GameSection = "GameSection";
        public const string LevelsStatesKey = "LevelsStatesKey";
        public const string UserRatedState = "UserRatedState";
        public const string AdsEnabled = "AdsEnabled";
        public const string UserSelectedLocale = "Locale";
        public const string UserConsentObtained = "UserConsentObtained";

        public override void _EnterTree()
        {
            // Running in _EnterTree fills the static configuration when this node enters the tree,
            // before its own _Ready.
            ParseConfiguration();
        }

        /// <summary>
        /// Checks if a touch screen is pressed.
        /// </summary>
        /// <param name="e">The input event.</param>
        /// <returns>Returns true if it is pressed.</returns>
        public static bool IsScreenTouched(InputEvent e)
        {
            // Compares the exact runtime type, so only InputEventScreenTouch itself matches, and
            // only on a press, not a release.
            return e.GetType() == typeof(InputEventScreenTouch) && e.IsPressed();
        }

        public static string GetScenePath(int levelNr)
        {
            var sb = new StringBuilder();
            sb.Append("res://scenes/level");
            sb.Append(levelNr);
            sb.Append("/Level");
            sb.Append(levelNr);
            sb.Append(".tscn");
            return sb.ToString();
        }

        public static Level[] GetAvailableLevels()
        {
            // Returns null when Disk has no such entry or has not loaded. Because of the as cast,
            // it also returns null when the stored value is not a Level array.
            return Disk.Retrieve(GameSection, LevelsStatesKey) as Level[];
        }

        private static void ParseConfiguration()
        {
            var file = new File();
            // If the file cannot be opened, both static fields stay null.
            if (file.Open("res://gameconf.json", File.ModeFlags.Read) != Error.Ok) return;
            var dataAsDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(file.GetAsText());
            file.Close();
            // The top-level object is read as a dictionary first, so each section can be turned
            // back into text and deserialized into its own type.
            BaseInfo = JsonConvert.DeserializeObject<BaseInfo>(dataAsDictionary["BaseInfo"].ToString());
            // Reads the section whose key is the text of BaseInfo.StoreName, so BaseInfo must be
            // parsed first.
            PlatformInfo =
                JsonConvert.DeserializeObject<PlatformInfo>(dataAsDictionary[BaseInfo.StoreName.ToString()].ToString());
        }
    }
}
