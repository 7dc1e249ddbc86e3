// Stand-in scenes: the .tscn files are not written, so each scene is built here with only the nodes,
// names, types and exported values that the scripts look up or read, with the scripts attached.
// No layout and no art. Registered by path for ResourceLoader.
using System;
using Godot;
using lanraro.scripts.autoload;
using lanraro.scripts.autoload.preloader;
using lanraro.scripts.fragments;
using lanraro.scripts.logic;
using lanraro.scripts.logic.mediators;
using lanraro.scripts.logic.types.item;
using lanraro.scripts.logic.types.navigation;
using lanraro.scripts.logic.types.other;
using lanraro.scripts.scenes;

namespace lanraro.Host
{
    public static class Scenes
    {
        public const string PreloaderPath = "res://autoload/preloader/Preloader.tscn";
        public const string LevelSelectItemPath = "res://fragments/ChooseLevelItem.tscn";
        public const string KeyPath = "res://scenes/items/Key.tscn";

        public static void Register()
        {
            var scenes = ResourceLoader.Scenes;
            scenes[PreloaderPath] = () => N<Preloader>("Preloader", Hidden(N<ProgressBar>("Progress")), Hidden(N<Sprite>("Background")));
            scenes[C.PlatformInfo.MainMenuPath] = MainMenu;
            scenes[LevelSelectItemPath] = () =>
                N<LevelSelectItem>("ChooseLevelItem", N<Label>("Nr"), N<Sprite>("Image", N<Control>("TouchArea")), N<Sprite>("Lock"));
            scenes[C.RatingScenePath] = () => N<RateDialog>("RateDialog", Box(N<ButtonWithSound>("RateNow"), N<ButtonWithSound>("MaybeLater")));
            scenes[C.PlatformInfo.InGameMenuPath] = InGameMenu;
            scenes[C.PlatformInfo.EndingPagePath] = () => N<EndingPage>("EndingPage",
                N<MarginContainer>("Container", N<VBoxContainer>("VBoxContainer", N<HBoxContainer>("HBoxContainer",
                    Banner("Game1Banner"), Banner("Game2Banner")))),
                N<HTTPRequest>("HTTPRequest"), N<TextureButtonWithSound>("BackButton"));
            scenes[KeyPath] = () => N<Sprite>("Key");
            for (var nr = 1; nr <= C.PlatformInfo.InitialLevels.Length; nr++) scenes[C.GetScenePath(nr)] = Level;
        }

        /// <summary>
        /// A node of type T named name, with the children given.
        /// </summary>
        public static T N<T>(string name, params Node[] children) where T : Node, new()
        {
            var node = new T {Name = name};
            foreach (var child in children) node.AddChild(child);
            return node;
        }

        public static T With<T>(this T node, Action<T> set) where T : Node
        {
            set(node);
            return node;
        }

        public static T Hidden<T>(T item) where T : CanvasItem => item.With(i => i.Visible = false);

        private static T Toggle<T>(T button) where T : BaseButton => button.With(b => b.ToggleMode = true);

        private static T Text<T>(T button, string text) where T : Button => button.With(b => b.Text = text);

        private static Node Box(params Node[] buttons) => N<VBoxContainer>("Container", N<VBoxContainer>("VBox", buttons));

        private static BannerContainer Banner(string name) =>
            N<BannerContainer>(name, N<Sprite>("AdImage"), N<Button>("AdBox"), N<HTTPRequest>("HTTPRequest"));

        private static Node MainMenu() => N<MainMenu>("MainMenu",
            N<HomePage>("HomePage",
                N<VBoxContainer>("VBoxContainer", N<HBoxContainer>("HBoxContainer",
                    N<VBoxContainer>("Buttons", N<ButtonWithSound>("ResumeButton"),
                        Text(N<ButtonWithSound>("LevelSelectButton"), "LEVELS"),
                        Text(N<ButtonWithSound>("OptionsButton"), "OPTIONS"),
                        Text(N<ButtonWithSound>("BonusButton"), "BONUS")),
                    Banner("BannerContainer"))),
                N<HTTPRequest>("HTTPRequest")),
            Hidden(N<OptionsPage>("OptionsPage", N<HBoxContainer>("HBoxContainer",
                N<VBoxContainer>("VBoxContainerOther", Toggle(Text(N<ButtonWithSound>("MusicButton"), "MUSIC")),
                    Toggle(Text(N<ButtonWithSound>("SoundFXButton"), "SOUND")), Text(N<ButtonWithSound>("HowToButton"), "HOW_TO")),
                N<VBoxContainer>("VBoxContainerOther2", N<CheckBox>("ConfirmButton"), N<ItemListScroll>("LanguageList"))))),
            Hidden(N<MarginContainer>("OptionsPageHelp", N<Label>("HowToText").With(l => l.Text = "HOW_TO_TEXT"))),
            Hidden(N<LevelSelectPage>("LevelSelectPage", N<VBoxContainer>("VBoxContainer",
                N<GridContainer>("Levels").With(g => g.Columns = 4), Text(N<ButtonWithSound>("Bonus"), "BONUS")))),
            Hidden(N<MarginContainer>("BonusPage",
                N<BonusButton>("RemoveAdsButton").With(b => { b.IapName = "RemoveAds"; b.Text = "..."; }),
                Text(N<RestorePurchasesButton>("RestorePurchasesButton"), "RESTORE_PURCHASES"))),
            Hidden(N<TextureButtonWithSound>("BackButton")));

        private static Node InGameMenu() => N<InGameMenu>("InGameMenu",
            N<TextureButtonWithSound>("OpenOptions"),
            N<WindowDialog>("OptionsDialog", Box(Toggle(Text(N<ButtonWithSound>("ToggleSound"), "SOUND")),
                Toggle(Text(N<ButtonWithSound>("ToggleMusic"), "MUSIC")), Text(N<ButtonWithSound>("NavMainMenu"), "MAIN_MENU"),
                Text(N<ButtonWithSound>("NavToBonus"), "BONUS"))),
            Text(N<ButtonWithSound>("OpenHelp"), "HELP"),
            N<WindowDialog>("HelpDialog", Box(Text(N<ButtonWithSound>("OpenWalkthrough"), "WALKTHROUGH"),
                Text(N<ButtonWithSound>("ResumeGame"), "RESUME"))));

        /// <summary>
        /// One room: collect the key, open the door with it, leave by the exit behind it.
        /// </summary>
        private static Node Level()
        {
            var key = ResourceLoader.Load<PackedScene>(KeyPath);
            return N<LevelManager>("Level",
                N<NavigationDirector>("NavigationDirector",
                    Hidden(N<ButtonWithSound>("BackButton")),
                    N<Node2D>("Main",
                        N<PersistableNode2D>("MainDoorClosed",
                            N<PersistableSprite>("Key", N<CollectArea>("KeyArea").With(a =>
                            {
                                a.CollectableItem = new RegularItem {Scene = key};
                                a.ViewsToToggle.Add("..");
                            })),
                            N<UsageArea>("Door").With(a =>
                            {
                                a.UsableItem = key;
                                a.Views.Add("MainDoorOpen");
                            })),
                        Hidden(N<PersistableNode2D>("MainDoorOpen", N<Control>("ExitLevel"))))),
                N<InventoryDirector>("InventoryDirector", Slot("Slot1"), Slot("Slot2"), Slot("Slot3"),
                    N<ItemZoomDialog>("ItemZoomDialog")),
                N<Node>("Puzzles"));
        }

        public static Slot Slot(string name) => N<Slot>(name, N<AnimationPlayer>("CollectAnimation"));
    }
}
