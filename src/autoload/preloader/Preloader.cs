/*
 * Shows a progress screen while a scene loads on a worker thread, then swaps the current scene on
 * the main thread. LoadScene pauses the tree, records what to do with the previous level and
 * starts ThreadLoad. ThreadLoad saves or deletes the previous level's game, loads the resource in
 * stages and hands it to ThreadDone through CallDeferred. ThreadDone joins the thread, replaces
 * the scene, runs per-scene setup, resets the flags and unpauses the tree.
 */
using Godot;
using lanraro.scripts.logic;
using lanraro.scripts.scenes;

namespace lanraro.scripts.autoload.preloader
{
    public class Preloader : Control
    {
        private Thread thread;
        private ProgressBar progress;
        private Sprite background;
        private LevelManager previousSceneLevelManager;
        private bool isLevelComplete;
        private bool navigateToBonus;

        public override void _Ready()
        {
            // One Thread object is created lazily in LoadScene and reused; ThreadDone joins it
            // before the next Start.
            thread = null;
            progress = GetNode<ProgressBar>("Progress");
            background = GetNode<Sprite>("Background");
        }

        private void ThreadLoad(string path)
        {
            if (isLevelComplete)
            {
                // A completed level drops its saved game; otherwise its state is saved before the
                // scene goes away.
                previousSceneLevelManager?.DeleteLevelSavedGame();
            }
            else
            {
                previousSceneLevelManager?.SaveGame();
            }

            previousSceneLevelManager = null;
            Resource res = null;
            var ril = ResourceLoader.LoadInteractive(path);

            var total = ril.GetStageCount();
            // Node calls from the worker thread are deferred so they run on the main thread.
            progress.CallDeferred("set_max", total);

            Error err;
            do
            {
                progress.CallDeferred("set_value", ril.GetStage());
                // Poll returns Ok while stages remain and FileEof when the resource is ready; any
                // other error ends the loop with res still null.
                err = ril.Poll();
                if (err != Error.FileEof) continue;
                res = ril.GetResource();
                break;
            } while (err == Error.Ok);

            ril.Dispose();

            CallDeferred(nameof(ThreadDone), res);
        }

        private void ThreadDone(Resource resource)
        {
            thread.WaitToFinish();
            progress.Hide();
            var scene = (resource as PackedScene)?.Instance();

            // When the scene being left is named EntryPoint, the forced garbage collection below
            // is skipped.
            var skipReleasingMem = GetTree().CurrentScene.Name == "EntryPoint";

            // The Free needs to occur after reading variables, otherwise it will give "previously freed" error.
            GetTree().CurrentScene.Free();
            
            GetTree().CurrentScene = null;

            GetTree().Root.AddChild(scene);
            GetTree().CurrentScene = scene;

            // A loaded LevelManager restores its saved game; a MainMenu opens its bonus page when
            // LoadScene asked for it.
            switch (scene)
            {
                case LevelManager levelManager:
                    levelManager.LoadGame();
                    break;
                case MainMenu mainMenu:
                    if (navigateToBonus) mainMenu.NavigateToPage(mainMenu.bonusPage);
                    break;
            }

            if (!skipReleasingMem)
            {
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }

            isLevelComplete = false;
            navigateToBonus = false;

            progress.Visible = false;
            background.Visible = false;

            GetTree().Paused = false;
        }

        public void LoadScene(string path, LevelManager levelManager = null, bool levelComplete = false, bool navToBonus=false)
        {
            GetTree().Paused = true;
            // The deferred raise moves this control to the front, so the progress screen draws
            // over the current scene.
            CallDeferred("raise");
            progress.Visible = true;
            background.Visible = true;
            isLevelComplete = levelComplete;
            navigateToBonus = navToBonus;
            previousSceneLevelManager = levelManager;
            (thread ?? (thread = new Thread())).Start(this, nameof(ThreadLoad), path);
        }
    }
}
