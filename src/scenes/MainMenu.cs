/*
 * Handles page switching on the main menu and the resume button. Showing a page pushes it onto
 * navigationHistory, which starts with the home page, and hides the page that was on top. The back
 * button pops back and hides itself once home is on top again. On ready, the resume button text
 * depends on the level states and on whether the saga save files exist. Pressing it asks the
 * Preloader to load the scene path built from the last unlocked entry's index plus one.
 */
using Godot;
using Directory = Godot.Directory;
using System.Collections.Generic;
using System.Linq;
using lanraro.scripts.autoload;
using lanraro.scripts.autoload.preloader;
using lanraro.scripts.logic;

namespace lanraro.scripts.scenes
{
    public class MainMenu : Control
    {
        private Control homePage;
        private Control optionsPage;
        private Control optionsPageHelp;
        private Control levelSelectPage;
        public Control bonusPage;
        private TextureButton backButton;
        private Button resumeButton;
        private Stack<Control> navigationHistory;

        public override void _Ready()
        {
            GetTree().SetAutoAcceptQuit(true);
            backButton = GetNode<TextureButton>("BackButton");
            resumeButton = GetNode<Button>("HomePage/VBoxContainer/HBoxContainer/Buttons/ResumeButton");
            homePage = GetNode<Control>("HomePage");
            optionsPage = GetNode<Control>("OptionsPage");
            optionsPageHelp = GetNode<Control>("OptionsPageHelp");
            levelSelectPage = GetNode<Control>("LevelSelectPage");
            bonusPage = GetNodeOrNull<Control>("BonusPage");
            navigationHistory = new Stack<Control>();
            navigationHistory.Push(homePage);
            CreateButtonConnections();
            
            
            var directory = new Directory();
            var levelsStates = C.GetAvailableLevels();
            if (levelsStates?[1] == Level.Locked && !directory.FileExists("user://saga1")
                || levelsStates?[14] == Level.Unlocked && !directory.FileExists("user://saga15") && !directory.FileExists("user://saga1"))
                resumeButton.Text = "NEW_GAME";
            else
                resumeButton.Text = "RESUME";
        }

        private void CreateButtonConnections()
        {
            var optionsButton = GetNode<Button>("HomePage/VBoxContainer/HBoxContainer/Buttons/OptionsButton");
            var howToButton = GetNode<Button>("OptionsPage/HBoxContainer/VBoxContainerOther/HowToButton");
            var levelSelectButton = GetNode<Button>("HomePage/VBoxContainer/HBoxContainer/Buttons/LevelSelectButton");

            resumeButton.Connect("pressed", this, nameof(NavigateToLevel));
            optionsButton.Connect("pressed", this, nameof(NavigateToPage), new Godot.Collections.Array { optionsPage });
            howToButton.Connect("pressed", this, nameof(NavigateToPage), new Godot.Collections.Array { optionsPageHelp });
            levelSelectButton.Connect("pressed", this, nameof(NavigateToPage), new Godot.Collections.Array { levelSelectPage });
            backButton.Connect("pressed", this, nameof(NavigateBack));
            var bonusButton = GetNodeOrNull<Button>("HomePage/VBoxContainer/HBoxContainer/Buttons/BonusButton");
            
            // The bonus page and button are both optional nodes, and the button is wired only when
            // both exist.
            if (bonusPage != null && bonusButton != null)
                bonusButton?.Connect("pressed", this, nameof(NavigateToPage), new Godot.Collections.Array { bonusPage });
        }
        private void NavigateToLevel()
        {
            GetNode<Preloader>("/root/Preloader").LoadScene(GetLastUnlockedLevelPath());
        }

        public string GetLastUnlockedLevelPath()
        {
            var directory = new Directory();
            var levelsStates = C.GetAvailableLevels();
            // FindLastIndex gives -1 when nothing is unlocked, so the result is 0. For example,
            // Unlocked, Unlocked, Locked gives index 1 and levelToLoad 2. Null states fall back to
            // 1 through ??.
            int levelToLoad = levelsStates?.ToList().FindLastIndex(level => level == Level.Unlocked) + 1 ?? 1;
            // Level 15 is loaded only if its save file exists; otherwise the path falls back to
            // level 1.
            if (levelToLoad == 15 && !directory.FileExists("user://saga15")) levelToLoad = 1;
            return C.GetScenePath(levelToLoad);
        }

        public void NavigateToPage(Control nextPage)
        {
            // The current top is hidden before the new page is pushed, so the stack's top is
            // always the visible page.
            nextPage.Visible = true;
            navigationHistory.Peek().Visible = false;
            navigationHistory.Push(nextPage);
            backButton.Visible = true;
        }
        
        private void NavigateBack()
        {
            // The stack always keeps its bottom entry, so home is never popped; repeated back
            // presses on home only keep the back button hidden.
            if (navigationHistory.Count > 1)
            {
                navigationHistory.Pop().Visible = false;
                navigationHistory.Peek().Visible = true;
            }

            if (navigationHistory.Peek() == homePage)
            {
                backButton.Visible = false;
            }
        }
    }
}
