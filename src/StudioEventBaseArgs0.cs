using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An event asset without arguments: listeners register with it, and Raise calls each of them.
/// Listeners are called last registered first, so one may unregister itself while handling it.
/// </summary>
public abstract class StudioEventBaseArgs0 : ScriptableObject
{
    private readonly List<IStudioEventListenerBaseArgs0> listeners = new List<IStudioEventListenerBaseArgs0>();

    public void Raise()
    {
        for (int i = listeners.Count - 1; i >= 0; i--)
            listeners[i].OnEventRaised();
    }

    public void RegisterListener(IStudioEventListenerBaseArgs0 listener)
    {
        if (!listeners.Contains(listener))
            listeners.Add(listener);
    }

    public void UnregisterListener(IStudioEventListenerBaseArgs0 listener)
    {
        listeners.Remove(listener);
    }
}
