using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: Studio.Tests.CleanScene]

namespace Studio.Tests
{
    // No objects of a test are left for the next one.
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method)]
    public class CleanSceneAttribute : Xunit.Sdk.BeforeAfterTestAttribute
    {
        public override void After(System.Reflection.MethodInfo methodUnderTest) { Scene.Clear(); }
    }

    // The engine is one per process: tests run one at a time, each with its own data folder.
    public static class Scene
    {
        // Before any test touches PlayerPrefs or the start, the data folder is the tests' own.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void SetDataFolder() { }

        static Scene()
        {
            var dir = Path.Combine(Path.GetTempPath(), "studio-tests-" + Environment.ProcessId);
            Environment.SetEnvironmentVariable("STUDIO_DATA_PATH", dir);
            // The first-run demo project goes to the documents folder: keep it out of the user's own.
            Directory.CreateDirectory(Path.Combine(dir, "home", "Documents"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(dir, "home"));
        }

        public static void Frames(int count, int millisecondsApart = 0)
        {
            for (int i = 0; i < count; i++)
            {
                if (millisecondsApart > 0) System.Threading.Thread.Sleep(millisecondsApart);
                EngineLoop.Frame();
            }
        }

        // Destroys every root object, as the end of the program would.
        public static void Clear()
        {
            foreach (GameObject go in Resources.FindObjectsOfTypeAll(typeof(GameObject)))
                if (go.transform.parent == null) UnityEngine.Object.Destroy(go);
            Frames(1);
        }

        public static void Until(Func<bool> done, int seconds = 5)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!done() && DateTime.UtcNow < until) Frames(1, 5);
            Assert.True(done(), "timed out");
        }
    }
}
