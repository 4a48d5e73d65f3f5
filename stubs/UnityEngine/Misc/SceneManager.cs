// Stand-in for the Unity engine: UnityEngine.SceneManagement. The program is one scene made by its start, so
// a load completes at once and adds an empty scene.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>The one scene: every object lives in it, and it is loaded.</summary>
    public struct Scene
    {
        public bool isLoaded { get { return true; } }
    }

    public static class SceneManager
    {
        public static int sceneCount { get; private set; } = 1;
        public static int sceneCountInBuildSettings { get { return 1; } }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            sceneCount = mode == LoadSceneMode.Additive ? sceneCount + 1 : 1;
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
