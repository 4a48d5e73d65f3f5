using System.Collections.Generic;
using UnityEngine;

public interface IStudioEventListenerBaseArgs1<T>
{
    void OnEventRaised(T arg);
}

/// <summary>
/// An event asset with one argument: Raise passes the argument to each registered listener, last
/// registered first.
/// </summary>
public abstract class StudioEventBaseArgs1<T> : ScriptableObject
{
    private readonly List<IStudioEventListenerBaseArgs1<T>> listeners = new List<IStudioEventListenerBaseArgs1<T>>();

    public void Raise(T arg)
    {
        for (int i = listeners.Count - 1; i >= 0; i--)
            listeners[i].OnEventRaised(arg);
    }

    public void RegisterListener(IStudioEventListenerBaseArgs1<T> listener)
    {
        if (!listeners.Contains(listener))
            listeners.Add(listener);
    }

    public void UnregisterListener(IStudioEventListenerBaseArgs1<T> listener)
    {
        listeners.Remove(listener);
    }
}
