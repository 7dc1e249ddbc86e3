/*
 * Helpers wrap Boot, Program and the Preloader, and each runs frames after acting, so assertions
 * see the state once deferred calls, loading and requests have finished. Dispose restores the
 * console, deletes the temporary folder and fails the test if any output carried "Exception:".
 * Test parallelization is off for the whole assembly because the console writers and the user
 * folder variable are shared by the process.
 */
using System;
using System.IO;
using Godot;
using lanraro.Host;
using lanraro.scripts.autoload;
using lanraro.scripts.autoload.preloader;
using lanraro.scripts.logic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace lanraro.Tests
{
    /// <summary>
    /// Each test gets its own user:// folder and the game started as the runner starts it, driven
    /// with the runner's input; what the game prints is kept in Output.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected const string Buttons = "HomePage/VBoxContainer/HBoxContainer/Buttons/";
        protected const string ExitLevel = "NavigationDirector/Main/MainDoorOpen/ExitLevel";
        protected const string KeyArea = "NavigationDirector/Main/MainDoorClosed/Key/KeyArea";
        protected readonly string UserDir = Path.Combine(Path.GetTempPath(), "lanraro-tests-" + Guid.NewGuid());
        protected readonly StringWriter Output = new StringWriter();
        private readonly TextWriter _out = Console.Out, _error = Console.Error;
        protected SceneTree Tree;

        protected GameTest()
        {
            Environment.SetEnvironmentVariable("GODOT_USER_DIR", UserDir);
            Console.SetOut(Output);
            Console.SetError(Output);
        }

        public virtual void Dispose()
        {
            Console.SetOut(_out);
            Console.SetError(_error);
            System.IO.Directory.Delete(UserDir, true);
            // This check comes after the folder is deleted, so a failure here still leaves no
            // temporary files behind.
            Assert.DoesNotContain("Exception:", Output.ToString());
        }

        protected void Start(GodotGooglePlayBilling billing = null)
        {
            Tree = Boot.Start(billing);
            Boot.RunFrames(Tree);
        }

        protected void Tap(string path)
        {
            // A refusal such as a hidden or missing control fails the test here with its reason,
            // instead of the tap being silently skipped.
            Assert.Null(Program.Tap(Tree, path));
            Boot.RunFrames(Tree);
        }

        protected void Load(string path, bool saveLevel = false, bool levelComplete = false, bool navToBonus = false)
        {
            // With saveLevel, the current scene is passed as the LevelManager to save; the cast
            // throws InvalidCastException if the current scene is not one.
            Tree.Root.GetNode<Preloader>(C.PreloaderPath).LoadScene(path,
                saveLevel ? (LevelManager) Tree.CurrentScene : null, levelComplete, navToBonus);
            Boot.RunFrames(Tree);
        }

        protected T Node<T>(string path) where T : class => Tree.CurrentScene.GetNode<T>(path);

        protected static bool Saved(int levelNr) => new Godot.File().FileExists("user://saga" + levelNr);

        protected static void SetLevels(int unlocked)
        {
            var levels = C.GetAvailableLevels();
            // Only the first 15 entries are written. For example, with unlocked 3, entries 0 to 2
            // become Unlocked and 3 to 14 become Locked.
            for (var i = 0; i < 15; i++) levels[i] = i < unlocked ? Level.Unlocked : Level.Locked;
            Disk.Save(C.GameSection, C.LevelsStatesKey, levels);
        }

        protected static bool Muted(string bus) => AudioServer.IsBusMute(AudioServer.GetBusIndex(bus));

        /// <summary>
        /// What the game printed while action ran.
        /// </summary>
        protected string PrintedBy(Action action)
        {
            // Output is only ever appended to, so the text past its earlier length is what action
            // printed.
            var from = Output.ToString().Length;
            action();
            return Output.ToString().Substring(from);
        }
    }
}
