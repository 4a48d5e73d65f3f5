using System.Collections.Generic;
using UnityEngine;

public interface IStudioEventListenerBaseArgs2<T1, T2>
{
    void OnEventRaised(T1 arg1, T2 arg2);
}

/// <summary>
/// An event asset with two arguments: Raise passes both, in order, to each registered listener,
/// last registered first.
/// </summary>
public abstract class StudioEventBaseArgs2<T1, T2> : ScriptableObject
{
    private readonly List<IStudioEventListenerBaseArgs2<T1, T2>> listeners = new List<IStudioEventListenerBaseArgs2<T1, T2>>();

    public void Raise(T1 arg1, T2 arg2)
    {
        for (int i = listeners.Count - 1; i >= 0; i--)
            listeners[i].OnEventRaised(arg1, arg2);
    }

    public void RegisterListener(IStudioEventListenerBaseArgs2<T1, T2> listener)
    {
        if (!listeners.Contains(listener))
            listeners.Add(listener);
    }

    public void UnregisterListener(IStudioEventListenerBaseArgs2<T1, T2> listener)
    {
        listeners.Remove(listener);
    }
}
