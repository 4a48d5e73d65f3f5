/*
 * Runs batches of queued tasks off the main thread, on one component placed on its own GameObject.
 * Tasks go into queueTasks. On a LateUpdate with no batch running, the queued tasks move into
 * servedTasks and the whole batch runs in order on a thread-pool thread. Each task's beforeAction
 * and callback are handed to AddTaskToMainThread around its action. An exception is logged and
 * ends the rest of the batch. ClearUnserved drops only tasks that have not yet been moved into a
 * batch.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Threads
{
    public class ThreadQueue : Threadable
    {
        /// <summary>
        /// Volatile so that the reset made on the pool thread is seen by LateUpdate on the main
        /// thread; while it is true, no new batch starts.
        /// </summary>
        private volatile bool currentlyProcessing;

        public IThreadOwner owner;
        public GameObject ownerComp;

        private List<ThreadedTask> queueTasks = new List<ThreadedTask>();
        private List<ThreadedTask> servedTasks = new List<ThreadedTask>();

        public static ThreadQueue Create(IThreadOwner owner)
        {
            var obj = new GameObject("ThreadPool");
            var comp = obj.AddComponent<ThreadQueue>();
            comp.owner = owner;
            comp.ownerComp = owner.gameObject;
            return comp;
        }

        public void Dispose()
        {
            Destroy(gameObject);
        }

        public void AssignTask(ThreadedTask task)
        {
            queueTasks.Add(task);
        }

        public void ClearUnserved()
        {
            queueTasks.Clear();
        }

        private void LateUpdate()
        {
            if (currentlyProcessing) return;

            // A batch is taken only after the previous one has been cleared, so tasks assigned
            // during a run wait for the next one.
            if (servedTasks.Count == 0)
            {
                servedTasks.AddRange(queueTasks);
                queueTasks.Clear();
            }

            if (servedTasks.Count > 0)
            {
                currentlyProcessing = true;
                ThreadPool.QueueUserWorkItem(stateInfo =>
                {
                    try
                    {
                        for (var i = 0; i < servedTasks.Count; i++)
                        {
                            // Returning here skips the remaining tasks, but the finally block
                            // still clears the batch and frees the queue.
                            if (!owner.Alive()) return;
                            if (servedTasks[i].beforeAction != null) AddTaskToMainThread(servedTasks[i].beforeAction);
                            if (servedTasks[i].action != null) servedTasks[i].action();
                            if (servedTasks[i].callback != null) AddTaskToMainThread(servedTasks[i].callback);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Failed to execute threaded action " + e.Message + "\n" + e.StackTrace);
                    }
                    finally
                    {
                        servedTasks.Clear();
                        currentlyProcessing = false;
                    }
                });
            }
        }
    }
}
