/*
 * Lets any thread queue actions into one static, lock-guarded list that every Dimon instance
 * shares, then runs and empties that list from Update on the main loop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Dimon : MonoBehaviour {
    internal void Update()
    {
        // Reads the count without the lock as a cheap test, so the lock is only taken when
        // something is queued.
        if(tasks.Count > 0) {

            lock(thisLock) {
                foreach (var x in tasks) {
                    // Each task gets its own try, so a throwing task is logged and the rest of the
                    // batch still runs before the list is cleared.
                    try { x.Invoke(); } 
                    catch (Exception ex) { Debug.LogError(ex.Message + " :: " + ex.StackTrace); }
                }
    
                tasks.Clear();
            }
        }
    }

    private static readonly List<Action> tasks = new List<Action>();
    private static readonly object thisLock = new object();

    public static void AddDimonTask(Action task)
    {
        lock(thisLock)
            tasks.Add(task);
    }

    protected void OnDestroy() {
        tasks.Clear();
    }
}
