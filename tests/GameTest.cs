using System;
using System.IO;
using Godot;
using lanraro.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace lanraro.Tests
{
    /// <summary>
    /// Each test gets its own user:// folder, and the game started as the runner starts it.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string UserDir = Path.Combine(Path.GetTempPath(), "lanraro-tests-" + Guid.NewGuid());

        protected GameTest() => Environment.SetEnvironmentVariable("GODOT_USER_DIR", UserDir);

        public void Dispose() => System.IO.Directory.Delete(UserDir, true);

        protected static SceneTree Start()
        {
            var tree = Boot.Start();
            Boot.RunFrames(tree);
            return tree;
        }
    }
}
