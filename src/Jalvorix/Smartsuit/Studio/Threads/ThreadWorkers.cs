/*
 * Holds pending tasks keyed by string, keeping only the latest task assigned to each key. It also
 * holds a fixed set of worker slots, whose count comes from workersSize when the component wakes.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Threads
{
    public class ThreadWorkers : Threadable
    {
        private static ThreadWorkers I;

        private Dictionary<string, ThreadedTask> keyToTasks =
            new Dictionary<string, ThreadedTask>();

        private object obj;
        public int workersSize;
        private Thread[] workers;
        private bool[] workerAtWork;

        private void Awake()
        {
            I = this;
            workers = new Thread[workersSize];
            workerAtWork = new bool[workersSize];
        }

        private void ThreadRun()
        {
        }

        /// <summary>
        /// Static access goes through the last instance to wake; assigning an existing key replaces
        /// its task.
        /// </summary>
        public static void AssignTask(string key, ThreadedTask task)
        {
            if (!I.keyToTasks.ContainsKey(key))
                I.keyToTasks.Add(key, task);
            else
                I.keyToTasks[key] = task;
        }

        private void LateUpdate()
        {
            // Pending tasks are copied and the dictionary cleared only on frames when some worker
            // slot is free.
            var workerIndex = GetAvailableWorker();
            if (workerIndex != -1)
            {
                var todo = new List<ThreadedTask>(keyToTasks.Values);
                keyToTasks.Clear();

                if (todo.Count > 0)
                {
                }
            }
        }

        private void Execute(int workerIndex, List<ThreadedTask> task)
        {
        }

        /// <summary>
        /// Returns the lowest slot not marked busy, or -1 when every slot is busy or workersSize is
        /// 0.
        /// </summary>
        private int GetAvailableWorker()
        {
            for (var i = 0; i < workersSize; i++)
                if (!workerAtWork[i])
                    return i;

            return -1;
        }
    }
}
