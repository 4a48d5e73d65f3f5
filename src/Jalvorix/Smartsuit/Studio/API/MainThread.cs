/*
 * Makes itself the static instance on Awake and passes each task given through IExecutor to the
 * inherited AddTaskToMainThread.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System;

namespace Jalvorix.Smartsuit.Studio.API {
    public class MainThread : Threadable, IExecutor
    {
        public static MainThread I { get; private set; }

        void Awake()
        {
            I = this;
        }

        public void Execute(Action task)
        {
            AddTaskToMainThread(task);
        }
    }
}
