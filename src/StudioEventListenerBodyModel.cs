/*
 * Scene component that listens to a StudioEventBodyModel asset and relays its BodyModel argument.
 */
using System;
using UnityEngine;

public class StudioEventListenerBodyModel : StudioEventListenerGenericArgs1<StudioEventBodyModel, Jalvorix.Smartsuit.BodyModel>
{
	public UnityEventBodyModel Response;
	/// <summary>
	/// Passes the BodyModel it receives unchanged to every handler attached to Response.
	/// </summary>
	public override void OnEventRaised(Jalvorix.Smartsuit.BodyModel arg) { Response.Invoke(arg); }
}

[Serializable]
public class UnityEventBodyModel : UnityEngine.Events.UnityEvent<Jalvorix.Smartsuit.BodyModel> { }
