using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Conveniency listener, when the event being broadcast is StudioEvent
/// </summary>
public class StudioEventListener : StudioEventListenerGenericArgs0<StudioEventBaseArgs0>{}
