using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	/// <summary>
	/// 
	/// A Smartsuit specific variant of StudioBehavior which 
	/// "pretends" to be attached to a SmartsuitActor which can be changed at any moment,
	/// and to do so we use StudioBehavior Accept/Send calls
	/// 
	/// </summary>
	[RequireComponent(typeof(Smartsuit))]
	public class SmartsuitStudioLinked<T> : StudioBehavior where T : SmartsuitStudioActor
	{
		/// <summary>
		/// Cached on first access; the Unity null check finds the component again once it is
		/// destroyed.
		/// </summary>
		private T smartsuitActor;

		/// <summary>
		/// 
		/// The Actor for this StudioBehavior
		/// 
		/// </summary>
		public T Actor { get { if (!smartsuitActor) smartsuitActor = GetComponent<T>(); return smartsuitActor; } }

		/// <summary>
		/// These handlers are hooked only when StudioBehaviorAcceptMethod allows them, and this
		/// happens once in Start rather than on enable.
		/// </summary>
		protected void Start()
		{
			base.Start();

			if (this.StudioBehaviorAcceptMethod("FrameReceived")) Actor.OnNewFrame += FrameReceived;
			if (this.StudioBehaviorAcceptMethod("OnResetCommandSent")) Actor.OnResetCommandSent += OnResetCommandSent;
			if (this.StudioBehaviorAcceptMethod("OnAcknowledgementReceived")) Actor.OnAcknowledgment += OnAcknowledgementReceived;
		}

		/// <summary>
		/// The unsubscribe uses the same checks as Start, so each handler is removed the same way
		/// it was added.
		/// </summary>
		protected void OnDestroy()
		{
			base.OnDestroy();

			if (this.StudioBehaviorAcceptMethod("FrameReceived")) Actor.OnNewFrame -= FrameReceived;
			if (this.StudioBehaviorAcceptMethod("OnResetCommandSent")) Actor.OnResetCommandSent -= OnResetCommandSent;
			if (this.StudioBehaviorAcceptMethod("OnAcknowledgementReceived")) Actor.OnAcknowledgment -= OnAcknowledgementReceived;

		}

		/// <summary>
		/// 
		/// Overridable callback when the device says "ACK"
		/// 
		/// </summary>
		/// <param name="cmd">The command byte</param>
		protected virtual void OnAcknowledgementReceived(byte cmd) { }

		/// <summary>
		/// 
		/// Overridable callback when the device told to reset
		/// 
		/// </summary>
		protected virtual void OnResetCommandSent() { }


		/// <summary>
		/// 
		/// Overridable callback when the device received a frame
		/// 
		/// </summary>
		/// <param name="hub">A smartsuit frame</param>
		protected virtual void FrameReceived(ref Frame hub) { }
	}
}
