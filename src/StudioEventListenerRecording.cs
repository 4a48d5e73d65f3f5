/*
 * Scene component that listens to a StudioEventRecording asset and relays its RecInfo.
 */
using System;
using UnityEngine;

public class StudioEventListenerRecording : StudioEventListenerGenericArgs1<StudioEventRecording, RecInfo>
{
	public UnityEventRecording Response;
	/// <summary>
	/// Hands the received RecInfo unchanged to Response's handlers.
	/// </summary>
	public override void OnEventRaised(RecInfo arg) { Response.Invoke(arg); }
}

[Serializable]
public class UnityEventRecording : UnityEngine.Events.UnityEvent<RecInfo> { }
