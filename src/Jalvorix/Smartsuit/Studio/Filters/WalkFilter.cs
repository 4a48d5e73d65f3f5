/*
 * Plants feet by keying two 0/1 curves, left and right. While a foot is locked it moves the hips,
 * and when neither foot is down the centre of gravity coasts under a fixed gravity. Keys come from
 * the FilterFunc buttons, or from a firmware read that plays the raw recording at speed 100 and
 * keys each frame from sensor 0's behavior byte until the loop ends. Start must run before
 * AfterFrame because it creates the Monkey from the hips, and frame 0 resets the simulated state.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalvorix;
using System;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	[System.Serializable]
	[FilterClass("Walk", false, 999, true, FilterGroup.NONE)]
	public class WalkFilter : Filter
	{
		

	    public WalkFilter() : base()
		{
			
		}
		
		public override string GetCurveName(int i)
		{
			if (i == 0)
				return "Left Foot";
			if (i == 1)
				return "Right Foot";
			return base.GetCurveName(i);
		}

        public override Color GetCurveColor(int i)
        {
            if (i == 0)
                return new Color(0.75f, 0f, 0f, 0.8f);
            if (i == 1)
                return new Color(0f, 0.75f, 0f, 0.8f);
            return Color.white;
        }

        public override string GetDebugMessage()
		{
			return "Left: " + Weight(NormalizedTime, 0) + "\nRight: " + Weight(NormalizedTime, 1);
		}

		protected override void Start()
		{
			base.Start();

			if (!hips)
			{
				hips = FilteredActor.Actor.Bone(HumanBodyBones.Hips);
				Debug.Log("hip set"+hips.name);
			}

			velocity = Vector3.zero;
			velocitysmooth = Vector3.zero;
			monkey = new Monkey(hips);
			monkey.StorePoints();
			hipPosition = hips.position;
			readfirmware = false;
		}

		[FilterParam(Title = "Cool down")]
		public int _cooldown = 25;
		
		
		protected List<string> _locks = new List<string>();
		
		private Monkey monkey;
		Transform hips;
		Vector3 hipPosition, cogPosition, prevCog, velocity, velocitysmooth;
		private float n;
		private bool readfirmware;
		private bool fwfoot;
		private bool fwkeyed;
		private int cooldown;

		public override int CurveCount
		{
			get
			{
				return 2;
			}
		}

        public override bool UseWholeKeys
        {
            get
            {
                return true;
            }
        }

        private void Reset()
		{
			hipPosition = Vector3.zero;
			velocity = Vector3.zero;
			velocitysmooth = Vector3.zero;
			cogPosition = FilteredActor.Actor.CenterOfGravity();
			monkey.StorePoints();

		}

		/// <summary>
		/// Writes the key at n, the normalized time of the last processed frame, so the buttons act
		/// at the playhead. Batch keying passes false and notifies once when reading finishes.
		/// </summary>
		void SetKey(int curve, int value, bool notifyChange = true)
		{
			Weight(n, value, curve);
			if (notifyChange)
				NotifyChange();
			
			Debug.Log("Set key "+curve+" value: "+value);
		}

		[FilterFunc(Title = "Left Down")]
		public void LeftFootDown()
		{
			SetKey(0, 1);
		}

		[FilterFunc(Title = "Right Down")]
		public void RightFootDown()
		{
			SetKey(1, 1);
		}

		[FilterFunc(Title = "Left Up")]
		public void LeftFootUp()
		{
			SetKey(0, 0);
		}

		[FilterFunc(Title = "Right Up")]
		public void RightFootUp()
		{
			SetKey(1, 0);
		}

		[FilterFunc(Title = "Read Locks")]
		public void ReadFirmwareLocks()
		{
			readfirmware = true;
			fwkeyed = false;
			ClearKeys(1,0,0);
			ClearKeys(1, 0, 1);
			RawPlayback.GoToS(0);
			RawPlayback.PlaybackSpeedS = 100;
			RawPlayback.PlayS();
			RawPlayback.LoopS = false;
			// The handler removes itself in FinishReadingFirmware, so it runs once per read.
			RawPlayback.OnFinishLoop += FinishReadingFirmware;
		}

		public void FinishReadingFirmware()
		{
			readfirmware = false;
			RawPlayback.OnFinishLoop -= FinishReadingFirmware;
			NotifyChange();
		}
		


		protected override void AfterFrame(float normalizedTime, int currentFrame, Frame frame)
		{
			normalizedTime = NormalizedTime; // the frame's time comes in seconds; the curves are keyed over 0..1
			base.AfterFrame(normalizedTime, currentFrame, frame);
			n = normalizedTime;
			if (readfirmware)
			{
				byte behavior = frame.sensors[0].behavior;
				bool right = false;
				// Behavior 7 marks the right foot; any other value, including 8, leaves right
				// false, which keys the left foot.
				switch (behavior)
				{
					case 7:
						right = true;
						break;
					case 8:
						right = false;
						break;
				}

				// The first frame always writes a key pair; after that a pair is written only when
				// the foot flips and the cooldown has run out. With _cooldown 25, the earliest
				// next key comes 25 frames later.
				if (!fwkeyed || (cooldown <= 0 && fwfoot != right))
				{
					if (right)
					{
						SetKey(1, 1, false);
						SetKey(0, 0, false);
					}
					else
					{
						SetKey(1, 0, false);
						SetKey(0, 1, false);
					}

					cooldown = _cooldown;
					fwfoot = right;
					fwkeyed = true;
				}
				if (cooldown > 0)
					cooldown--;
				// While reading, the hip simulation below is skipped entirely.
				return;// reading firmware ignores all other actions.
			}
            if (Preprocessing)
                return;//since this wrecks the generated curve.
			if (monkey != null)
			{
				_locks.Clear();

				if (currentFrame == 0)
				{
					Reset();
					Debug.Log("Walk filter reporting frame " + currentFrame);
				}

				// Keeps the simulated hips within 3 units of the origin.
				hipPosition = Vector3.ClampMagnitude(hipPosition, 3.0f);

				// The offset is taken from the incoming pose before the hips are moved, and is
				// reused below to convert between hip and centre-of-gravity positions.
				Vector3 offset = FilteredActor.Actor.CenterOfGravity() - hips.position;

				hips.position = hipPosition;
				
				prevCog = cogPosition;
				// A foot counts as locked when its curve exceeds 0.5.
				if (Weight(normalizedTime, 0) > 0.5f)
				{
					_locks.Add("LeftFoot");
				}
				if (Weight(normalizedTime, 1) > 0.5f)
				{
					_locks.Add("RightFoot");
				}
				Vector3 goal = cogPosition + velocity + gravity * 0.0005f;

				if (_locks.Count > 0)
				{
					Vector3 I = monkey.HipPositionWithMask(_locks.ToArray(), false);
					hipPosition -= I;

					cogPosition = hipPosition + offset;
					
					// Velocity follows the per-frame change in the centre of gravity, smoothed
					// over 0.08 with a fixed delta time of 0.01.
					velocity = Vector3.SmoothDamp( velocity, cogPosition - prevCog , ref velocitysmooth, 0.08f, 2000f, 0.01f);

					if (cogPosition.y - goal.y < 0.000005f*100f)
					{
						Debug.DrawRay(cogPosition, velocity / 0.01f, Color.red, 0.4f);
						Arrow.Draw(cogPosition, velocity / 0.01f, Color.red);
					}
				}
				else
				{
					// With no foot locked, this is a ballistic step: after 10 such frames,
					// velocity has dropped by 0.005 in y.
					cogPosition += velocity;
					velocity += gravity * 0.0005f;
				}

				hips.position = cogPosition - offset;
				Debug.DrawRay(cogPosition, velocity / 0.01f, Color.cyan);
				Debug.DrawLine(prevCog, cogPosition, Color.yellow, 1);
				// Points are stored again after the hips move, so the next frame is measured
				// against this pose.
				monkey.StorePoints(); 
			}
			else
			{
				Debug.Log("useless filter");
			}
		}
		
		static Vector3 gravity = new Vector3(0, -1f, 0);
	}
}
