using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit
{
    /// <summary>
    /// Base of the behaviours that work on other threads: any thread may queue actions, and they run on
    /// the main thread in this object's Update, in the order they were queued.
    /// </summary>
    public class Threadable : MonoBehaviour
    {
        private readonly List<Action> mainThreadTasks = new List<Action>();

        protected void AddTaskToMainThread(Action task)
        {
            lock (mainThreadTasks)
                mainThreadTasks.Add(task);
        }

        protected void Update()
        {
            Action[] tasks;
            lock (mainThreadTasks)
            {
                if (mainThreadTasks.Count == 0) return;
                tasks = mainThreadTasks.ToArray();
                mainThreadTasks.Clear();
            }

            foreach (var task in tasks)
            {
                try { task(); }
                catch (Exception ex) { Debug.LogError(ex.Message + " :: " + ex.StackTrace); }
            }
        }

        protected void OnDestroy()
        {
            lock (mainThreadTasks)
                mainThreadTasks.Clear();
        }
    }
}
