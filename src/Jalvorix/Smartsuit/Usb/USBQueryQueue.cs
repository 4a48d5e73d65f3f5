/*
 * Runs USB functions one at a time in arrival order: only the head of the list executes, and Queue
 * or Refresh removes it once it is done and starts the next. A new query is accepted only when the
 * list is empty or its last entry is a fast query; otherwise it is dropped without notice. The
 * status properties read only the head, and only while it is processing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Usb
{
    public class USBQueryQueue
    {
        /// <summary>
        /// ///<------------------------------------variables
        /// </summary>
        /// 
        private List<USBFunctionBase> functions = new List<USBFunctionBase>();

        /// <summary>
        /// ///<----------------------------------Properties
        /// </summary>
        /// 
        public bool ProcessingQuery => functions.Count > 0 ? functions[0].Processing : false;
        public bool ProcessingFastQuery => ProcessingQuery ? functions[0].FastQuery : false;
        public bool WritingConfigurationQuery => ProcessingQuery ? functions[0].GetType() == typeof(USBFunctionWriteConfig) : false;
        public bool ConnectingQuery => ProcessingQuery ? functions[0].GetType() == typeof(USBFunctionReadNetwork) : false;
        public bool WiFiScanningQuery => ProcessingQuery ? functions[0].GetType() == typeof(USBFunctionScan) : false;

        /// <summary>
        /// //<--------------------------Private methods
        /// </summary>
        /// 
        void Log(string msg, USBFunctionBase func)
        {
            //Do not log USBFunctionListSuits since it repeats all the time.
            if (func.GetType() != typeof(USBFunctionListSuits))
            {
                Debug.Log("<color=green>" + Time.time + " - " + msg + ": " + func.GetType().FullName + "</color>");
            }
        }

        /// <summary>
        /// ///////<---------------------------Public Functions
        /// </summary>
        /// 
        public void Queue(USBFunctionBase func)
        {
            // Clearing a finished head first lets a new query be accepted after a slow query has
            // completed.
            RemoveFirstIfDone();
            if (AcceptAnotherQuery())
            {
                Log("Queuiing", func);
                functions.Add(func);
                ExecuteFirstIfIdle();
            }
        }

        void RemoveFirstIfDone()
        {
            if (functions.Count > 0)
            {
                if (functions[0].Done)
                {
                    Log("Removing", functions[0]);
                    functions.RemoveAt(0);
                }
            }
        }

        void ExecuteFirstIfIdle()
        {
            if (functions.Count > 0)
            {
                if (!functions[0].Processing)
                {
                    Log("Executing", functions[0]);
                    functions[0].Execute();
                }
            }
        }

        bool AcceptAnotherQuery()
        {
            if (functions.Count == 0) return true;
            // Only the last entry matters. For example, [ListSuits] accepts a ReadNetwork, giving
            // [ListSuits, ReadNetwork]. After that every query, the one-second listing included,
            // is refused until the read is removed.
            return functions[functions.Count - 1].FastQuery;
        }

        /// <summary>
        /// HubInterface.Update calls this every frame. Each call removes at most one finished query
        /// and starts the head if it is idle.
        /// </summary>
        public void Refresh()
        {
            RemoveFirstIfDone();
            ExecuteFirstIfIdle();
        }

        public void StopCurrentTask()
        {
            // The stopped head stays in the list, marked done, until the next Refresh or Queue
            // removes it.
            if (functions.Count > 0)
            {
                if (functions[0].Processing)
                {
                    Log("Stopping", functions[0]);
                    functions[0].Stop();
                }
            }
        }
    }
}
