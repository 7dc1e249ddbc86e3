// The runner's launch: what the Godot player does before and while the game runs (audio buses,
// translations, plugin stand-ins, autoloads, main scene, frames). No engine here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Godot;
using lanraro.scripts.autoload;
using lanraro.scripts.scenes;

namespace lanraro.Host
{
    public static class Boot
    {
        /// <summary>
        /// What the billing stand-in offers: product id, title and price.
        /// </summary>
        public static readonly Dictionary<string, (string Title, string Price)> Products =
            new Dictionary<string, (string Title, string Price)> {["remove_ads"] = ("Remove Ads (Puzzle Game)", "$1.99")};

        /// <param name="billing">The billing stand-in to use (a test's, with products it marked owned), or a new one.</param>
        public static SceneTree Start(GodotGooglePlayBilling billing = null)
        {
            var tree = new SceneTree();
            AudioServer.SetBusCount(1);
            foreach (var bus in new[] {C.MusicBus, C.SoundBus})
            {
                AudioServer.AddBus();
                AudioServer.SetBusName(AudioServer.BusCount - 1, bus);
            }

            LoadTranslations();
            Engine.RegisterSingleton("AdMob", new AdMob());
            Engine.RegisterSingleton("GodotGooglePlayBilling", billing ?? new GodotGooglePlayBilling(Products));

            var root = tree.Root;
            root.AddChild(new C {Name = "C"});
            Scenes.Register();
            root.AddChild(new Disk {Name = "Disk"});
            root.AddChild(new MusicPlayer {Name = "MusicPlayer"});
            root.AddChild(new SoundPlayer {Name = "SoundPlayer"});
            root.AddChild(ResourceLoader.Load<PackedScene>(Scenes.PreloaderPath).Instance());
            root.AddChild(new MonetizationManager {Name = "MonetizationManager"});

            var main = new EntryPoint {Name = "EntryPoint"};
            tree.CurrentScene = main;
            root.AddChild(main);
            return tree;
        }

        /// <summary>
        /// A few frames, then more while work is pending (deferred calls, the loading thread, HTTP
        /// requests, answers due next frame).
        /// </summary>
        public static void RunFrames(SceneTree tree, int atLeast = 3)
        {
            var deadline = DateTime.Now.AddSeconds(30);
            for (var frame = 0; frame < atLeast || tree.HasPending && DateTime.Now < deadline; frame++)
            {
                tree.Idle(1 / 60f);
                if (tree.HasPending) System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Each CSV under res://assets/translations: a "keys" column, then one column per locale.
        /// </summary>
        private static void LoadTranslations()
        {
            TranslationServer.Clear();
            foreach (var csv in System.IO.Directory.GetFiles(ProjectSettings.GlobalizePath("res://assets/translations"), "*.csv"))
            {
                var rows = System.IO.File.ReadAllLines(csv).Select(l => l.Split(',')).ToList();
                for (var column = 1; column < rows[0].Length; column++)
                {
                    var translation = new Translation {Locale = rows[0][column]};
                    foreach (var row in rows.Skip(1)) translation.AddMessage(row[0], row[column]);
                    TranslationServer.AddTranslation(translation);
                }
            }
        }
    }
}
