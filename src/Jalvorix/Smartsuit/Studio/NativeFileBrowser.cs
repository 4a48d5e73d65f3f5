using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Picks a folder. On Windows it opens the system's folder browser; elsewhere the user answers
    /// on the console with the folder's path (Answer), and the pick waits for it.
    /// </summary>
    public class NativeFileBrowser : MonoBehaviour
    {
        static NativeFileBrowser i;
        public static NativeFileBrowser I
        {
            get
            {
                if (!i)
                {
                    i = new GameObject("NativeFileBrowser").AddComponent<NativeFileBrowser>();
                }
                return i;
            }
        }

        static readonly ConcurrentQueue<string> answers = new ConcurrentQueue<string>();
        Action<bool, string> pending;

        public static void Answer(string folder)
        {
            answers.Enqueue(folder);
        }

        public void SelectFolder(Action<bool, string> done, string startFolder)
        {
            if (OperatingSystem.IsWindows())
            {
                var folder = WindowsExtensions.SelectFolder(startFolder);
                done(!string.IsNullOrEmpty(folder), folder);
                return;
            }
            Debug.Log("Select a folder (from " + startFolder + "): answer with its path");
            pending = done;
        }

        void Update()
        {
            string folder;
            if (pending != null && answers.TryDequeue(out folder))
            {
                var done = pending;
                pending = null;
                done(!string.IsNullOrEmpty(folder), folder);
            }
        }
    }
}
