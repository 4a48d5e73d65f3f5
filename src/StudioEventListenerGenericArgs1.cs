using UnityEngine;

/// <summary>
/// A scene listener for events with one argument. It registers to the event on Start and
/// unregisters on destroy; subclasses say what to do with the argument.
/// </summary>
public abstract class StudioEventListenerGenericArgs1<SE, T> : MonoBehaviour, IStudioEventListenerBaseArgs1<T> where SE : StudioEventBaseArgs1<T>
{
    public SE Event;

    private void Start() { Event.RegisterListener(this); }

    private void OnDestroy() { Event.UnregisterListener(this); }

    public abstract void OnEventRaised(T arg);
}
