/*
 * Runs one blocking USB query on its own background thread and reports the result through
 * callbacks. USBFunctionBase owns the processing and done flags and the thread. Execute starts the
 * thread, Stop marks the function finished, and the queue polls Processing and Done to decide when
 * to start or remove it. USBFunction<T,H> adds the typed query H, the result T and the two
 * callbacks, which are invoked on the worker thread.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

namespace Jalvorix.Smartsuit.Usb
{
    public abstract class USBFunction<T,H> : USBFunctionBase
    {
        public delegate void OnQueryDone(bool result, T value);
        public delegate void OnQueryFail(int result);

        H query;
        OnQueryDone onDone;
        OnQueryFail onFail;

        /// <summary>
        /// Subclasses put the blocking call here. Any exception it throws becomes onFail(-1).
        /// </summary>
        protected abstract T Query(H query);

        public USBFunction(H query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded)
        {
            this.query = query;
            onDone = onDoneThreaded;
            onFail = onFailThreaded;
        }

        protected sealed override void ThreadedFunction()
        {
            try
            {
                Status = "executing command";
                T result = Query(query);
                Status = "command executed!";
                // onDone runs before processing and done are cleared, so the queue still sees the
                // function as running during the callback. An exception thrown by onDone is caught
                // below and reported as a failure as well.
                if (onDone != null) onDone(true, result);
                processing = false;
                done = true;
            }
            catch (Exception error)
            {
                processing = false;
                done = true;
                Debug.LogError("Failed to execute " + GetType() + "  : " + error.Message + "\n" + error.StackTrace);
                // Every failure reports -1; the exception itself is only logged.
                if (onFail != null) onFail(-1);
            }
        }
    }

    public abstract class USBFunctionBase
    {
        protected bool processing;
        protected Thread thread;
        protected bool done;

        protected abstract void ThreadedFunction();

        /// <summary>
        /// /////<------------------------------Properties
        /// </summary>
        public bool Processing => processing;
        public bool Done => done;
        public virtual bool FastQuery => false;
        public string Status { get; protected set; }

        /// <summary>
        /// /////<---------------------------Public methods
        /// </summary>

        public bool Execute()
        {
            try
            {
                // A function that is already running is not started a second time.
                if (processing) return false;
                Status = "preparing thread...";
                processing = true;
                thread = new Thread(ThreadedFunction);
                // As a background thread, an unfinished native call does not keep the process
                // alive on exit.
                thread.IsBackground = true;
                thread.Start();
            }
            catch (Exception error)
            {
                Debug.LogError("Something went wrong " + error.Message + "\n" + error.StackTrace);
            }
            return true;
        }

        public void Stop()
        {
            if (processing)
            {
                Status = "Aborting...";
                // .NET cannot abort a thread: a waiting worker is interrupted, a native call in
                // progress runs to its end in the background.
                if (thread != null) thread.Interrupt();
                // Marking the function done lets the queue remove it and start the next query
                // straight away. If the worker finishes later, it still calls onDone or onFail.
                processing = false;
                done = true;
                Status = "Aborted!";
            }
            else
            {
                Status = "There is no processing to abort...";
            }
        }
    }
}
