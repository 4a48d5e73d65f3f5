using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Another even listener for use with events that have no arguments (only accepts StudioEvent)
/// This object is meant to be placed on a GameObject in a scene. It will register to the event
/// automatically on Start. 
/// It provides a Unity Event which can be customized in the inspector to respond 
/// to the event being raised. 
/// 
/// Prefer StudioEvents that have only one argument (Args1).
/// </summary>
public class StudioEventListenerGenericArgs0<SE> : MonoBehaviour, IStudioEventListenerBaseArgs0 where SE : StudioEventBaseArgs0
{
    public SE Event;
    public UnityEvent Response = new UnityEvent();
    /// <summary>
    /// The listener registers in Start, so an event raised before Start is not received.
    /// </summary>
    private void Start() { Event.RegisterListener(this); }
    /// <summary>
    /// Unregistering on destroy stops the event from calling a listener that no longer exists.
    /// </summary>
    private void OnDestroy() { Event.UnregisterListener(this); }

    public void OnEventRaised() { Response.Invoke(); }
}
