using UnityEngine;
using UnityEngine.EventSystems;
using Jalvorix.Smartsuit.Studio.API;
using Jalvorix.Smartsuit.Networking;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The program's start. It does the scene's part: creates the studio's objects with their components
    /// and the assets they are given, then plays frames until "quit" is typed or the process is stopped.
    /// Each area's part of the scene is in a StudioStart.*.cs file beside this one.
    /// </summary>
    public static partial class StudioStart
    {
        public static void Main(string[] args)
        {
            CreateScene();
            EngineLoop.Run();
        }

        public static GameObject CreateScene()
        {
            var studio = new GameObject("Studio");
            studio.AddComponent<StudioEngine>();
            studio.AddComponent<Dimon>();
            studio.AddComponent<MainThread>();
            studio.AddComponent<CommandSender>();
            studio.AddComponent<Networking.Studio.SmartsuitStudioReceiver>();
            CreateCore(studio);
            new GameObject("EventSystem", typeof(EventSystem));
            CreatePanels(studio);

            Debug.Log("Studio awake: " + string.Join(", ", System.Array.ConvertAll(studio.GetComponents<MonoBehaviour>(), c => c.GetType().Name)));
            return studio;
        }
    }
}
