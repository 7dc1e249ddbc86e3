/*
 * Switches between views in response to taps and keeps a back stack of view node paths.
 * OnClickAreaInput dispatches by area type: navigating, collecting an item through the inventory
 * director, using the selected item, or opening a puzzle. ShowNextView pushes the new view only
 * for navigate areas that ask for a back button, and the back button pops it again. The stack and
 * the back button's visibility are saved and restored through IPersist.
 */
namespace lanraro.scripts.logic.mediators {
    using System.Collections.Generic;
    using Godot;
    using Newtonsoft.Json;
    using autoload;
    using puzzle;
    using types.navigation;

    public class NavigationDirector : Node, IPersist {
        public InventoryDirector InventoryDirector { get; set; }

        public Stack<string> NavigationHistory { get; set; }

        private Button _backButton;
        
        private AudioStreamSample NavigateToSound { get; set; }

        private AudioStreamSample NavigateBackSound { get; set; }
        
        public override void _Ready() {
            AddToGroup("SaveMe");
            SetUpNavigationHistory();
            ConnectBackButton();
            LoadSounds();
            InventoryDirector = GetNode<InventoryDirector>("/root/Level/InventoryDirector");
        }

        private void SetUpNavigationHistory() {
            NavigationHistory = new Stack<string>();
            // The main view is the bottom entry, and the back button never pops below it.
            NavigationHistory.Push("/root/Level/NavigationDirector/Main");
        }

        private void ConnectBackButton() {
            _backButton = GetNode<Button>("/root/Level/NavigationDirector/BackButton");
            _backButton.Connect("gui_input", this, nameof(OnBackButtonInput));
        }

        public void OnBackButtonInput(InputEvent e) {
            // The count check keeps the main view on the stack.
            if (C.IsScreenTouched(e) && NavigationHistory.Count > 1) {
                ShowPreviousView();
            }
            
            e.Dispose();
        }

        private void LoadSounds() {
            NavigateToSound = ResourceLoader.Load<AudioStreamSample>("res://assets/audio/navigate_forward.wav");
            NavigateBackSound = ResourceLoader.Load<AudioStreamSample>("res://assets/audio/navigate_back.wav");
        }

        public void OnClickAreaInput(InputEvent @event, ClickAreaBase area) {
            if (C.IsScreenTouched(@event)) {
                switch (area) {
                    case NavigateArea navTo:
                        ShowNextView(navTo);
                        break;
                    // The area acts only when the inventory accepted the item; with no free or
                    // matching slot nothing happens.
                    case CollectArea collectArea when InventoryDirector.AddItem(collectArea.CollectableItem):
                        ShowNextView(collectArea);
                        collectArea.SyncWithOriginArea();
                        collectArea.RemoveDeprecatedDestinations();
                        collectArea.UpdatePuzzlePreconditions();
                        break;
                    // Case order matters: a usage area whose item is not yet used tries the
                    // selected item. Only once it is used does the next case navigate through it.
                    case UsageArea usageArea when usageArea.IsItemUsed == false:
                        InventoryDirector.UseItem(usageArea);
                        break;
                    case UsageArea _:
                        ShowNextView(area);
                        break;
                    case PuzzleArea puzzleArea:
                    {
                        var puzzle = GetNode<IPuzzle>(puzzleArea.PuzzlePath);
                        
                        // An unsolved puzzle is revealed instead of navigated to, and only a
                        // PuzzleBase puzzle can be revealed.
                        if (puzzle.IsSolved) {
                            ShowNextView(puzzleArea);
                        } else {
                            (puzzle as PuzzleBase)?.Reveal(puzzleArea);
                        }
                        break;
                    }
                }
            }

            @event.Dispose();
        }

        public void ShowNextView(ClickAreaBase clickArea) {
            PlaySoundEffect(clickArea);
            // Toggled before Views is read, so the hide and show below use the updated views.
            clickArea.ToggleViews();

            if (clickArea.Views.Count > 0) {
                clickArea.GetOwnerView()?.Hide();
                clickArea.GetTopView()?.Show();
            }
            
            // Only navigate areas with AddBackButton set enter the history; other areas change
            // views with no way back.
            if (!(clickArea is NavigateArea) || ((NavigateArea) clickArea).AddBackButton == false) {
                return;
            }
            
            _backButton.Show();
            NavigationHistory.Push(clickArea.GetTopViewPath());
        }

        private void ShowPreviousView() {
            GetNode<SoundPlayer>("/root/SoundPlayer").SetAndPlay(NavigateBackSound);
            // Pops and hides the current view, then shows the new top. With Main, Room and Drawer
            // on the stack, a back tap hides Drawer and shows Room, and the button stays because
            // two entries remain.
            GetNode<CanvasItem>(NavigationHistory.Pop()).Hide();
            GetNode<CanvasItem>(NavigationHistory.Peek()).Show();
 
            if (NavigationHistory.Count == 1) {
                _backButton.Hide();
            }
        }

        private void PlaySoundEffect(ClickAreaBase area) {
            if (area.SoundEffect != null) {
                GetNode<SoundPlayer>("/root/SoundPlayer").SetAndPlay(area.SoundEffect);
                return;
            }
            // Puzzle areas without their own sound stay silent; every other area falls back to the
            // forward sound.
            if (area is PuzzleArea) {
                return;
            }

            GetNode<SoundPlayer>("/root/SoundPlayer").SetAndPlay(NavigateToSound);
        }
        
        public Dictionary<string, object> Save() {
            return new Dictionary<string, object> {
                { "GetPath", GetPath().ToString() },
                { "NavigationHistory", JsonConvert.SerializeObject(NavigationHistory) },
                {"_backButton", _backButton.Visible}
            };
        }

        /// <summary>
        /// Only the history and the button's visibility are restored; no view is shown or hidden
        /// here.
        /// </summary>
        public void Load(Dictionary<string, object> dictionary) {
            _backButton.Visible = (bool)dictionary["_backButton"];
            var list = JsonConvert.DeserializeObject<List<string>>(dictionary["NavigationHistory"].ToString());
            // Json.NET writes a stack top first, and the Stack constructor pushes in list order,
            // so the list is reversed. A saved ["Drawer","Room","Main"] becomes
            // ["Main","Room","Drawer"], which leaves Drawer on top again.
            list.Reverse();
            NavigationHistory = new Stack<string>(list);
        }
    }
}
