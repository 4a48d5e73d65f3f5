using Jalvorix.Smartsuit.Networking;
using Jalvorix.Studio;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	/// <summary>
	/// Extension of `Smartsuit` class for internal use only.
	/// </summary>
	public class SmartsuitStudioActor : SmartsuitActor, IValuable
	{
		#region Filters
		public delegate void OnActorStaticDelegate(SmartsuitStudioActor actor);
		public static event OnActorStaticDelegate OnAfterFiltersStatic;

		/// <summary>
		/// Raises the instance event first, then the static event that carries this actor, so
		/// per-actor listeners see the filtered frame before global ones.
		/// </summary>
		public void FiltersApplied(ref Frame hub)
		{
			if (OnAfterFilters != null)
			{
				OnAfterFilters(ref hub);
			}
			if (OnAfterFiltersStatic != null)
			{
				OnAfterFiltersStatic(this);
			}
		}

		/////////////////////////////////////
		//////// RAW PLAYBACK ///////////////
		/////////////////////////////////////

		[NonSerialized]
		public BoolReference isRecording;

		/////////////////////////////////////
		//////// LIVE SUIT ACTIONS //////////
		/////////////////////////////////////

		public event OnAckDel OnAcknowledgment;
		public delegate void OnAckDel(byte cmd);

		/////////////////////////////////////////////
		///// only used inside actor context ////////
		/////////////////////////////////////////////

		public event OnFrameAppliedDel OnAfterFilters;

		#endregion

		/// <summary>
		/// Only the inverse of isPlayback, so an actor is always exactly one of live or playback.
		/// </summary>
		public bool isLive
		{
			get { return !isPlayback; }
			set { isPlayback = !value; }
		}

		/// <summary>
		/// Editor only flag to indicate this actor has custom color
		/// </summary>
		internal override bool UseProfileColor()
		{
			// next flag indicates that actor might have a profile but has not received any profile information yet
			// (for example in the case of a live library actor that has been just selected)
			return (CurrentState.hasProfile || isPlayback);
		}

		/// <summary>
		/// Editor only flag to indicate if an actor is allowed to send commands. Used for the SuitInfo.
		/// </summary>
		internal override bool CanSendCommand()
		{
			return isLive;
		}

		/// <summary>
		/// Editor only flag to indicate if a frame is going to be accepted by this actor in relation to if this is a playabck actor or not.
		/// Also used by the Action actor, to determine if it should accept the frame or not.
		/// It makes sure frames from live hubs are not passed through playback actors and vise versa
		/// </summary>
		internal override bool AcceptFrame(ref Frame hub)
		{
			// Live frames reach only live actors and playback frames only playback actors.
			return hub.state.isPlayback == isPlayback;
		}

		public bool actorDisplay = true;

		public bool actorAlive = true;

		public SmartsuitLocalization Localizer
		{
			get
			{
				return GetComponent<SmartsuitLocalization>();
			}
		}

		/// <summary>
		/// A live actor shown while a recording is loaded but not recording, or a playback actor
		/// while recording, counts as a ghost.
		/// </summary>
		public bool IsGhost
		{
			get
			{
				if (RawPlayback.currentRecording != null && !isPlayback && !isRecording.Value)
				{
					return true;
				}
				else if (isRecording.Value && isPlayback)
				{
					return true;
				}
				return false;
			}
		}

		public bool Recordable
		{
			get
			{
				// Needs alive, displayed and live, plus at least one received frame, before
				// recording is allowed.
				return actorAlive && actorDisplay && isLive && FPS > 0; // fps doesnt matter, just making sure it has begun receiving info
			}
		}

		public event ActorEvent OnReserect;

		public bool GotGeoInfo
		{
			get; private set;
		}

		/// <summary>
		/// Subscribes to device responses only for live actors; Kill unsubscribes under the same
		/// condition, so isLive must not change between the two calls.
		/// </summary>
		public void Reserect()
		{
			if (isLive)
			{
				CommandSender.I.OnResponseReceived += new CommandSender.ReponseDelegate(I_OnResponse);
			}
			actorDisplay = !SolutionSettingsManager.HasSpecialSetting(SolutionSettingsManager.Setting.studio_actors_start_invisible);
			// Forces SmartsuitNeedsInitialize to return true on the next check even if TTL is
			// still positive.
			justReserected = true;
			GotGeoInfo = false;

			if (OnReserect != null)
			{
				OnReserect();
			}
		}

		/// <summary>
		/// Treats a response as this actor's when the last two address octets match its own IP, and
		/// hands byte 2 of the payload on as the acknowledged command.
		/// </summary>
		private void I_OnResponse(byte[] data, System.Net.IPEndPoint point)
		{
			var myIpParts = System.Net.IPAddress.Parse(IpAddress()).GetAddressBytes();
			var receivedData = point.Address.GetAddressBytes();
			// Reads data[0] and data[1] before the address check, so responses shorter than three
			// bytes throw here or at the acknowledgement.
			Debug.Log(myIpParts[3] + "-" + myIpParts[2] + " -- " + data[0] + "-" + data[1]); // always show this, usefull for debugging!
			if (receivedData[3] == myIpParts[3] && receivedData[2] == myIpParts[2])
			{
				if (OnAcknowledgment != null)
				{
					OnAcknowledgment(data[2]);
				}
			}
		}

		public void SetIDs(SmartsuitSensorsInfo sensorIds, SmartsuitHubInfo ids)
		{
			// Writes the non-public fields "ids" and "suitInfo" declared on Smartsuit by
			// reflection; renaming either field makes GetField return null and SetValue throw.
			var hb = typeof(Smartsuit).GetField("ids", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			hb.SetValue(this, ids);
			var si = typeof(Smartsuit).GetField("suitInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			si.SetValue(this, sensorIds);
		}

		public void Kill()
		{
			if (isLive)
			{
				CommandSender.I.OnResponseReceived -= new CommandSender.ReponseDelegate(I_OnResponse);
			}

			GotGeoInfo = false;

			if (OnDeath != null)
			{
				OnDeath();
			}
		}

		protected override bool SmartsuitNeedsInitialize()
		{
			// Only live actors reinitialize, either when TTL has run out or right after Reserect.
			return isLive && (TTL <= 0f || justReserected);
		}

		protected override void SmartsuitWillInitialize()
		{
			justReserected = false;
		}

		protected internal override System.Collections.IEnumerator InitializeLiveActor()
		{
			yield return base.InitializeLiveActor();
			// GotGeoInfo stays false until the geo request succeeds and is reset to false on
			// failure.
			GetGeoInfo((info) => {
				GotGeoInfo = true;
			}, () =>
			{
				GotGeoInfo = false;
			});
		}

		public static bool liveActorVisible = true;
		public static bool playbackActorVisible = true;

		public bool actorVisible
		{
			get
			{
				if (!actorAlive || !actorDisplay)
				{
					return false;
				}
				// Alive and display flags override the static per-kind visibility switches.
				return (liveActorVisible && !isPlayback) || (playbackActorVisible && isPlayback);
			}
		}

		[System.NonSerialized]
		public bool isPlayback;

		Vector3 cogOffset;

		public Vector3 hipPosition
		{
			get
			{
				return Bone(HumanBodyBones.Hips).position;
			}
		}

		public Vector3 groundPosition
		{
			get
			{
				// With a bone mapping the root transform is the ground point; without one the hip
				// is projected onto y = 0.
				if (boneMapping.Bones != null)
				{
					return transform.position;
				}

				var p = Bone(HumanBodyBones.Hips).position;
				p.y = 0;
				return p;
			}
		}

		/// <summary>
		/// Per-bone mass weights indexed like boneMapping.Bones; 21 entries, so a mapping with more
		/// bones overruns this array in CalculateCOGoffset.
		/// </summary>
		private static float[] bodymasspct = {16, 9.88f, 9.88f, 4.65f, 4.65f, 1.45f, 1.45f, 16, 16, 0.30f, 7, 1.4f, 1.4f, 2.7f, 2.7f, 1.6f, 1.6f, 0.66f, 0.66f, 1.45f, 1.45f };

		bool justReserected = false;

		protected override void AfterSmartsuitData(ref Frame hub)
		{
			if (isPlayback && hub.state.version != "v0.1")
			{
			}

			// Indices 19 and 20 are reset to identity on every frame, only when the mapping has at
			// least 21 bones.
			if (boneMapping.Bones.Length > 20)
			{
				var col = boneMapping.Bones[19];
				var eye = boneMapping.Bones[20];

				if (col != null)
					col.localRotation = Quaternion.identity;

				if (eye != null)
					eye.localRotation = Quaternion.identity;
			}

			// Any new frame invalidates the cached centre-of-gravity offset.
			postureDirty = true;
		}

		Quaternion ForwardRotation(bool notreset = true)
		{
			if (notreset)
			{
				var forward = Forward();
				var vector = Vector3.forward;
				var vector2 = Vector3.Cross(vector, Vector3.up);
				// Signed yaw of Forward() relative to world forward, using the right-hand side to
				// pick the sign; for example facing world right gives -90.
				var angle = Vector3.Angle(forward, vector) * Mathf.Sign(Vector3.Dot(forward, vector2));
				return Quaternion.AngleAxis(angle, Vector3.forward);
			}
			return Quaternion.identity;
		}

		public float Heading
		{
			get
			{
				return transform.rotation.eulerAngles.y;
			}
			set
			{
				transform.rotation = Quaternion.Euler(0, value, 0);
			}
		}

		public Vector3 COG { get { return CenterOfGravity(); } }

		/// <summary>
		/// Each bone's point is the midpoint between the bone and the average of it and its
		/// children; for a bone at 0 with one child at 2 the average is 1 and the point is 0.5.
		/// </summary>
		private void CalculateCOGoffset()
		{
			var weightedPosition = Vector3.zero;
			var weight = 0f;

			if (boneMapping.Bones == null)
				return;

			for (int i = 0; i < boneMapping.Bones.Length; ++i)
			{
				var bone = boneMapping.Bones[i];
				if (bone != null)
				{
					var child = bone.position;
					var childCount = bone.childCount;

					for (int childIndex = 0; childIndex < childCount; ++childIndex)
					{
						child += bone.GetChild(childIndex).position;
					}

					child = child  / (childCount + 1f);

					var wpos = (bone.position + child) / 2f;
					weightedPosition += wpos * bodymasspct[i];
					weight += bodymasspct[i];
				}
			}


			// If no bone is mapped the total weight is 0 and the division gives NaN; the offset is
			// stored relative to the hips so it follows hip motion between recalculations.
			cogOffset = weightedPosition / weight - hipPosition;
			postureDirty = false;
		}

		public Vector3 GetCOGoffset()
		{
			return cogOffset;
		}

		bool postureDirty = true;
		public void SetPostureChanged()
		{
			postureDirty = true;
		}

		/// <summary>
		/// Recomputes only when marked dirty, otherwise reuses the last offset against the current
		/// hip position.
		/// </summary>
		public Vector3 CenterOfGravity()
		{
			if (postureDirty)
			{
				CalculateCOGoffset();
			}
			return hipPosition + cogOffset;
		}

		[ContextMenu("RelaxFingers")]
		public void RelaceFingers()
		{
			RelaxFingers(GetComponent<Animator>(), 0.2f);
		}

		public void RelaxFingers(Animator anim, float strength)
		{
			var hpose = new HumanPoseHandler(anim.avatar, anim.transform);
			HumanPose pose = new HumanPose();
			hpose.GetHumanPose(ref pose);

			// Muscles from index 52 onward are pulled toward 0 by strength, where 0 leaves them
			// and 1 zeroes them.
			for (int i = 52; i < pose.muscles.Length; ++i)
			{
				pose.muscles[i] = Mathf.Lerp(pose.muscles[i], 0, strength);
				Debug.Log(i + ") " + HumanTrait.MuscleName[i]);
			}
			hpose.SetHumanPose(ref pose);
			// Disposed right after use since a new handler is created on every call.
			hpose.Dispose();
		}

		public string AsValue()
		{
			return HubID;
		}

		public event ActorEvent OnDeath;
	}
}
