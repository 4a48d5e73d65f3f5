/*
 * Generic base for components on an actor: Awake caches the actor of type T, Start adds
 * StudioBehavior's global bindings and then actor-event subscriptions, and the component removes
 * itself when the actor's live or playback mode is unwanted.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	[RequireComponent(typeof(Smartsuit))]
	public class StudioActorBehavior<T> : StudioBehavior where T : SmartsuitStudioActor
	{
		protected T actor;
		public bool UseForLive = true;
		public bool UseForPlayback = true;

		protected float FPS { get { return actor.FPS; } }

		/// <summary>
		/// False when no actor was found, which skips every actor subscription in Start and
		/// OnDestroy.
		/// </summary>
		bool StudioBehaviorAcceptMethod(string method)
		{
			return actor && this.HasMethod(method, typeof(StudioBehavior));
		}

		protected new void Awake()
		{
			actor = GetComponent<T>();
		}

		/// <summary>
		/// Hides the base Start, so base.Start must be called explicitly here.
		/// </summary>
		protected new void Start()
		{
			base.Start();

			if (StudioBehaviorAcceptMethod("FrameReceived"))
			{
				actor.OnNewFrame += new Smartsuit.OnFrameAppliedDel(FrameReceived);
			}

			if (StudioBehaviorAcceptMethod("OnReserect"))
			{
				actor.OnReserect += new Smartsuit.ActorEvent(OnReserect);
			}

			if (StudioBehaviorAcceptMethod("OnDeath"))
			{
				actor.OnDeath += new Smartsuit.ActorEvent(OnDeath);
			}

			if (actor)
			{
				// isLive is the inverse of isPlayback, so at most one of these branches destroys
				// the component; OnDestroy then undoes the subscriptions made above.
				if (actor.isPlayback && !UseForPlayback)
				{
					Destroy(this);
				}
				if (actor.isLive && !UseForLive)
				{
					Destroy(this);
				}
			}
		}

		/// <summary>
		/// Must check the same conditions as Start so each subscription is removed exactly once;
		/// the base OnDestroy is hidden and called last here, so global bindings made in
		/// StudioBehavior.Start are removed as well.
		/// </summary>
		protected new void OnDestroy()
		{
			if (StudioBehaviorAcceptMethod("FrameReceived"))
			{
				actor.OnNewFrame -= new Smartsuit.OnFrameAppliedDel(FrameReceived);
			}

			if (StudioBehaviorAcceptMethod("OnReserect"))
			{
				actor.OnReserect -= new Smartsuit.ActorEvent(OnReserect);
			}

			if (StudioBehaviorAcceptMethod("OnDeath"))
			{
				actor.OnDeath -= new Smartsuit.ActorEvent(OnDeath);
			}

			base.OnDestroy();
		}

		protected virtual void FrameReceived(ref Frame hub)
		{

		}

		protected virtual void OnReserect()
		{

		}

		protected virtual void OnDeath()
		{

		}
	}
}
