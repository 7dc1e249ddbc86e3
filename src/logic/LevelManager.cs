/*
 * Runs one level scene. On entering the tree it asks the ads object to preload a rewarded ad. When
 * ready it reads the level number from the scene's file path, marks that level unlocked in the
 * stored list, adds the in-game menu and connects the exit door. Quit requests are held back so
 * that SaveGame can first write one JSON line for each "SaveMe" node, and LoadGame hands each line
 * back to the node at its stored path. Exit picks the next scene: the ending page, the main menu
 * or the next level.
 */
using System.Collections.Generic;
using System.Linq;
using Godot;
using Newtonsoft.Json;
using lanraro.scripts.autoload;
using lanraro.scripts.autoload.preloader;

namespace lanraro.scripts.logic
{
    public class LevelManager : Node
    {
        private string _saveGameFilePath;
        public int CurrentLevelNr;


        public override void _Ready()
        {
            // Filename is this scene's resource path, so the level number comes from the folder
            // name, e.g. "12" for ".../level12/...".
            CurrentLevelNr = int.Parse(GetLevelNumber(Filename));
            _saveGameFilePath = "user://saga" + CurrentLevelNr;

            // Level numbers start at 1 and array indices at 0, so level 3 sets index 2, which is
            // this level's own entry.
            UpdateAvailableLevels(CurrentLevelNr - 1);

            // The popup only appears on level 4, and ShowRatingPopup stores the flag, so it
            // appears at most once.
            if (CurrentLevelNr == 4 && !UserHasRated()) ShowRatingPopup();

            var inGameMenu = ResourceLoader.Load<PackedScene>(C.PlatformInfo.InGameMenuPath);
            AddChild(inGameMenu.Instance()); // InGame Menu

            // Without this the window would close on a quit request before _Notification could
            // save the game.
            GetTree().SetAutoAcceptQuit(false);
            GetNode<Control>("/root/Level/NavigationDirector/Main/MainDoorOpen/ExitLevel").Connect("gui_input", this,
                nameof(Exit));
        }

        /// <summary>
        /// _EnterTree runs before _Ready, so the ad request starts before the level is set up.
        /// </summary>
        public override void _EnterTree()
        {
            LoadRewardedAd();
        }

        private void ShowRewardedAds()
        {
            // The list holds the numbers of the levels being entered, so leaving level 5 shows an
            // ad only if 6 is listed.
            if (C.PlatformInfo.ShowRewardedAdsInLevels.Contains(CurrentLevelNr + 1))
                GetNode<MonetizationManager>("/root/MonetizationManager").Ads.ShowRewarded();
        }

        private void LoadRewardedAd()
        {
            GetNode<MonetizationManager>("/root/MonetizationManager")?.Ads?.LoadRewarded();
        }


        /// <summary>
        /// Takes the text from just after the first "level" up to the next slash; an earlier
        /// "level" anywhere in the path would be picked instead.
        /// </summary>
        private static string GetLevelNumber(string name)
        {
            var start = name.Find("level") + 5;
            var end = name.Find("/", start);
            return name.Substring(start, end - start);
        }


        private static void UpdateAvailableLevels(int levelIndex)
        {
            var levels = C.GetAvailableLevels();
            levels[levelIndex] = Level.Unlocked;
            Disk.Save("GameSection", "LevelsStatesKey", levels);
        }

        public override void _Notification(int what)
        {
            // Only the window's quit request is handled; every other notification passes through
            // untouched.
            if (what != MainLoop.NotificationWmQuitRequest) return;
            SaveGame();
            GetTree().Quit();
        }

        public void DeleteLevelSavedGame()
        {
            var directory = new Directory();
            if (!directory.FileExists(_saveGameFilePath)) return;

            if (directory.Open("user://") != Error.Ok) return;

            directory.Remove(_saveGameFilePath);
        }

        public void Exit(InputEvent inputEvent)
        {
            // Only touches react; every other input event on the door is ignored and is not
            // disposed.
            if (!C.IsScreenTouched(inputEvent)) return;

            inputEvent.Dispose();

            // With 10 levels, leaving level 10 goes to the ending page; leaving level 6 looks at
            // index 6, which is level 7's entry.
            if (CurrentLevelNr == C.GetAvailableLevels().Length)
            {
                GetNode<Preloader>("/root/Preloader").LoadScene(C.PlatformInfo.EndingPagePath, this);
            }
            else if (C.GetAvailableLevels()[CurrentLevelNr] == Level.LockedBonus)
            {
                GetNode<Preloader>("/root/Preloader").LoadScene(C.PlatformInfo.MainMenuPath, this, true, true);
            }
            else if (CurrentLevelNr < C.GetAvailableLevels().Length)
            {
                GetNode<Preloader>("/root/Preloader").LoadScene(C.GetScenePath(CurrentLevelNr + 1), this);
                ShowRewardedAds();
            }
        }

        private void ShowRatingPopup()
        {
            var dialog = ResourceLoader.Load("res://fragments/RateDialog.tscn") as PackedScene;
            var dialogScene = dialog?.Instance();
            AddChild(dialogScene);

            // The flag is stored as soon as the dialog is shown, whatever the user then does with
            // it.
            Disk.Save("GameSection", "UserRatedState", true);
        }

        private bool UserHasRated()
        {
            return Disk.HasSectionKey("GameSection", "UserRatedState");
        }

        public void SaveGame()
        {
            var saveGame = new File();
            // Write mode replaces the previous contents; if opening fails, nothing is saved and no
            // error is raised.
            var error = saveGame.Open(_saveGameFilePath, File.ModeFlags.Write);

            if (error == Error.Ok)
            {
                foreach (Node node in GetTree().GetNodesInGroup("SaveMe"))
                {
                    // Group members without a Save method are skipped, so they get no line and are
                    // not restored.
                    if (!node.HasMethod("Save")) continue;

                    var nodeData = node.Call("Save");
                    saveGame.StoreLine(JsonConvert.SerializeObject(nodeData));
                }

                saveGame.Close();
            }
        }

        public void LoadGame()
        {
            var saveGame = new File();
            if (!saveGame.FileExists(_saveGameFilePath)) return; // Error! We don't have a save to load.

            saveGame.Open(_saveGameFilePath, File.ModeFlags.Read);
            // Each line is one saved dictionary, which must hold a "GetPath" entry naming a node
            // that implements IPersist.
            while (saveGame.GetPosition() < saveGame.GetLen())
            {
                var nodeData =
                    JsonConvert.DeserializeObject<Dictionary<string, object>>(saveGame.GetLine());
                GetNode<IPersist>(nodeData["GetPath"] as string).Load(nodeData);
            }

            saveGame.Close();
        }
    }
}
