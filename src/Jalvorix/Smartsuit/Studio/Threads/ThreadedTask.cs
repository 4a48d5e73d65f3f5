using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Threads
{
    /// <summary>
    /// One job: action runs off the main thread, between main-thread hooks.
    /// </summary>
    public class ThreadedTask
    {
        public Action beforeAction;
        public ThreadedAction action;
        public Action callback;
    }
}
