/*
 * Scene component that listens to a StudioEventSolution asset and relays the Solution it carries.
 */
using System;
using UnityEngine;

public class StudioEventListenerSolution : StudioEventListenerGenericArgs1<StudioEventSolution, Jalvorix.Studio.Solution>
{
	public UnityEventSolution Response;
	/// <summary>
	/// Passes the received Solution unchanged to every handler attached to Response.
	/// </summary>
	public override void OnEventRaised(Jalvorix.Studio.Solution arg) { Response.Invoke(arg); }
}

[Serializable]
public class UnityEventSolution : UnityEngine.Events.UnityEvent<Jalvorix.Studio.Solution> { }
