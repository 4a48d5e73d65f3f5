/*
 * Straightens the suit's sensor rotations by capturing a per-sensor offset against a T-pose and
 * applying it to the actor's first 21 humanoid bones on every frame. A capture is triggered by a
 * live actor reset, or by autopose while time is below _straightTime. It estimates facing from the
 * summed forward vectors of certain sensors, aims the upper arms along the summed arm-sensor
 * directions, and stores the offset that carries each sensor onto its bone's T-pose rotation. New
 * offsets and the heading correction fade in from the previous capture through blend. Frames
 * flagged isRunningBodyModel are passed through untouched, and Start must run first to fill Bones.
 */
using UnityEngine;
using Jalvorix;
using System;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	[System.Serializable]
	[FilterClass("Soft Straight", true, -1000, true, FilterGroup.NONE)]
	public class StraightFilter : Filter
	{
		[FilterParam(Title = "Straight Frame")]
		public int _frame;
		[FilterParam(Title = "Straight Time")]
		public float _straightTime;
		[FilterParam(Title = "Auto pose")]
		public bool autopose;

		[FilterParam(Title = "LockPosition")]
		public bool lockPosition = false;
		

		

		private bool setPose;

		private Quaternion[] rotationOffsets;
		private Quaternion world = Quaternion.identity;
		private Quaternion preworld = Quaternion.identity;
		private Quaternion[] prerotationOffsets;

		private float blend;

		Quaternion[] previousRotations;
		Vector3[] axises;
		Frame lastframe, previousFrame;
		
		public StraightFilter() : base()
		{
			// Sized for 30 entries, although only indices below Bones.Length (21) are written.
			axises = new Vector3[30];
		}

		public override bool HasGizmo
		{
			get
			{
				return true;
			}
		}

        public override Color GetCurveColor(int i)
        {
			return Color.green;
        }

        public override bool IsPreprocessable { get { return false; } }
		public override void OnLiveActorReset()
		{
			Debug.Log(FilteredActor.name + " : Resets Straight Filter");
			setPose = true;
			ShowGizmo = true;
		}

		protected override void AfterFrame(float time, int currentFrame, Frame frame)
		{
			if (frame.isRunningBodyModel)
				return;
			lastframe = frame;

			// Adds 0.01 per frame, so once a capture resets blend to 0, the new offsets are fully
			// applied after 100 frames.
			blend = Mathf.Clamp01(blend + 0.01f);

			if (time < _straightTime && autopose)
			{
				setPose = true;
			}


			if (setPose)
			{
				MakeSensorOffsets(ref frame);
				blend = 0f;
				setPose = false;
			}


			
			// Offsets are applied only when their count matches the frame's sensor count.
			// Otherwise the else branch allocates identity arrays, and the next frame applies
			// those.
			if (Bones != null && rotationOffsets != null && rotationOffsets.Length == frame.Size)
			{
				if (lockPosition)
					Bones[0].position = Vector3.up;

				Quaternion[] targets = new Quaternion[Bones.Length];
				int counthips = 0;
				int countchest = 0;
				for (int i = 0; i < frame.sensors.Length; i++)
				{
					byte addr = frame.sensors[i].addr;
					int boneindex = Smartsuit.boneIndexforAddr(addr);
					// The sensor rotation is multiplied by its offset, which eases from the
					// previous capture to the current one as blend rises.
					Quaternion tar = (frame.sensors[i].UnityQuaternion) * Quaternion.Lerp(prerotationOffsets[i], rotationOffsets[i], blend);
					if (boneindex < Bones.Length)
					{
						// Several sensors can map to bone 0 (hips) or bone 8 (chest). Lerping with
						// 1/n keeps a running mean: the second sensor gets weight 1/2, the third
						// 1/3.
						if (boneindex == 0)
						{
							counthips++;
							if (counthips >1)
								tar = Quaternion.Lerp(targets[boneindex], tar, 1f / counthips);
						}
						if (boneindex == 8) 
						{
							countchest++;
							if (countchest > 1)
								tar = Quaternion.Lerp(targets[boneindex], tar, 1f / countchest);
						}

						targets[boneindex] = tar;
					}
				}

				// Spine and neck are overwritten with the midpoint of their neighbours, whatever
				// sensors mapped to them. The hips rotation is first turned 180 degrees about Z.
				targets[(int)HumanBodyBones.Spine] = Quaternion.Lerp(targets[(int)HumanBodyBones.Hips]*Quaternion.Euler(0,0,180) , targets[(int)HumanBodyBones.Chest], 0.5f);
				targets[(int)HumanBodyBones.Neck] = Quaternion.Lerp(targets[(int)HumanBodyBones.Chest], targets[(int)HumanBodyBones.Head], 0.5f);
				// Immediately after a capture, world times a target equals the T-pose bone
				// rotation; this lerp fades the heading correction in alongside the offsets.
				Quaternion worldrotation = Quaternion.Lerp(preworld,world,blend);
				for (int i = 0; i < targets.Length; i++)
				{
					if (Bones[i] != null)
						Bones[i].rotation = worldrotation * targets[i];
				}

				// This block only draws debug rays: a rotation-axis estimate per bone, smoothed
				// 10% toward each new value, and the raw world change between frames.
				if (previousRotations != null && previousRotations.Length == targets.Length)
				{
					for (int i = 0; i < targets.Length; i++)
					{
						Vector3 deltaVector = (targets[i] * (Quaternion.Inverse(previousRotations[i]) * Vector3.up));
						Vector3 magnetVector = worldrotation * Vector3.Cross(deltaVector,Vector3.up);//magneto prediction of velocity
						Vector3 deltaWorld = worldrotation * Vector3.Cross(targets[i]*Vector3.up,previousRotations[i]*Vector3.up);//world velocity
						axises[i] = Vector3.Lerp(axises[i], magnetVector, 0.1f);
						if (Bones[i] != null)
						{
							Vector3 end = (Bones[i].position + Bones[i].GetChild(0).position) / 2;
							Debug.DrawRay(end, Vector3.ClampMagnitude(axises[i] * 25f, 1f/4), Color.cyan);
							Debug.DrawRay(end, Vector3.ClampMagnitude(deltaWorld * 25f, 1f / 4), Color.magenta);
						}
					}
				}
				// Stored without a copy, which is harmless because targets is a new array every
				// frame.
				previousRotations = targets;
			}
			else if (frame.Size > 0)
			{
				// All three arrays are created at the same size, which ResetOffsets relies on when
				// it indexes previousRotations by rotationOffsets.Length.
				rotationOffsets = Quatarray(frame.Size);
				prerotationOffsets = Quatarray(frame.Size);
                previousRotations = Quatarray(frame.Size);
				ResetOffsets();
			}

			myUpdate();
			previousFrame = frame;
		}

		protected override void Start()
		{
			// Fills Bones with HumanBodyBones 0 to 20 in enum order, so a bone index equals its
			// array index. Null entries are skipped by the loops that use them.
			Bones = new Transform[21];
			for (int i = 0; i < Bones.Length; i++)
			{
				Bones[i] = FilteredActor.Actor.Bone((HumanBodyBones)i);
			}
		}

		Quaternion[] Quatarray(int count)
		{
			Quaternion[] result = new Quaternion[count];
			for (int i = 0; i < result.Length; i++)
			{
                result[i] = Quaternion.identity;
			}
			return result;
		}

		public void MakeSensorOffsets(ref Frame frame)
		{
			// Arrays are reallocated only when the sensor count changes, so prerotationOffsets
			// normally still holds the previous capture for blending.
			if (rotationOffsets == null || rotationOffsets.Length != frame.Size)
				rotationOffsets = Quatarray(frame.Size);

			if (prerotationOffsets == null || prerotationOffsets.Length != frame.Size)
				prerotationOffsets = Quatarray(frame.Size);

			// Offsets are measured against the T-pose, so the actor is put into it before any bone
			// rotation is read.
			FilteredActor.Actor.AssumeTPose();

			Transform leftarm = FilteredActor.Actor.Bone(HumanBodyBones.LeftUpperArm);
			Transform rightarm = FilteredActor.Actor.Bone(HumanBodyBones.RightUpperArm);

			Vector3 pitch = Vector3.zero;
			Vector3 upperarml = Vector3.zero;
			Vector3 upperarmr = Vector3.zero;
			Vector3 downward = new Vector3(0, -1, 0);

			int counthead = 0;
			int countleft = 0;
			int countright = 0;

			for (int i = 0; i < rotationOffsets.Length; i++)
			{
				byte addr = frame.sensors[i].addr;
				// Forward vectors of sensors at these four addresses are summed to estimate the
				// direction the body faces.
				switch (addr)
				{
					case 32:
					case 96:
					case 33:
					case 97:
						counthead++;
						pitch += (frame.sensors[i].UnityQuaternion) * Vector3.forward;
						break;
				}

				// Downward vectors of these addresses are summed for the left side; the next
				// switch does the same for the right.
				switch (addr)
				{
					case 34:
					case 35:
					case 36:
						countleft++;
						upperarml += (frame.sensors[i].UnityQuaternion) * downward;
						break;
				}


				switch (addr)
				{
					case 98:
					case 99:
					case 100:
						countright++;
						upperarmr += (frame.sensors[i].UnityQuaternion) * downward;
						break;
				}
			}
			// Flattened onto the horizontal plane, so only heading, not tilt, enters the
			// correction.
			pitch.y = 0.0f;
            pitch.Normalize();

			Quaternion rotation = Quaternion.LookRotation(pitch, Vector3.up);
            // The old correction is kept in preworld so that AfterFrame can blend away from it.
            preworld = world;
            world = Quaternion.Inverse(rotation);

			// Turns each T-pose upper arm so its outward axis follows the summed sensor direction,
			// expressed in the heading-corrected frame.
			leftarm.rotation = Quaternion.FromToRotation(Vector3.left, world * upperarml) * leftarm.rotation;
			rightarm.rotation = Quaternion.FromToRotation(Vector3.right, world * upperarmr) * rightarm.rotation;
			
            for (int i = 0; i < rotationOffsets.Length; i++)
            {
                prerotationOffsets[i] = rotationOffsets[i];
                int boneindex = Smartsuit.boneIndexforAddr(frame.sensors[i].addr);
                if (boneindex < Bones.Length && Bones[boneindex] != null)
				    rotationOffsets[i] = Quaternion.Inverse(frame.sensors[i].UnityQuaternion) * rotation * Bones[boneindex].rotation;
                else
                    rotationOffsets[i] = Quaternion.identity;
            }
		}


		Transform[] Bones;

		private void myUpdate()
		{
			if (Bones == null) 
				return;

			for (int i = 0; i < lastframe.Size; i++)
			{
				int boneindex = Smartsuit.boneIndexforAddr(lastframe.sensors[i].addr);
				if (boneindex >= Bones.Length || !Bones[boneindex]) continue;
				Transform boneTransform = Bones[boneindex];
				Vector3 sensorPosition = boneTransform.position;
				Vector3 sensorMagnetometer = lastframe.sensors[i].magnetometer * .1f;
			}
		}

		/// <summary>
		/// Also clears the captured offsets and previous rotations along with the base curves.
		/// </summary>
		public override bool ResetCurves()
		{
			base.ResetCurves();
			ResetOffsets();
			return true;
		}

		void ResetOffsets()
		{
            Debug.Log("Resetting offsets for straight filter");
			for (int i = 0; i < rotationOffsets.Length; i++)
			{
				rotationOffsets[i] = Quaternion.identity;
                previousRotations[i] = Quaternion.identity;
			}
		}
	}
}
