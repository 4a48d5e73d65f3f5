/*
 * Converts vectors and rotations between the suit's NED frame and Unity's frame, checks values for
 * NaN, and builds a reference T-pose. NED2Unity and Unity2NED for vectors undo each other, as do
 * the quaternion remaps NEDinUNITY and UnityInNED. The quaternion NED2Unity adds a fixed 180° turn
 * about Z after the remap.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit {
	public static class ReferenceSpace {
		private static Quaternion unitydefault = Quaternion.Euler (0f, 0f, 180f);

		//corresponds to the order of the bone array
		public static HumanBodyBones[] HumanBodyMirrorBones = new HumanBodyBones[]{
			HumanBodyBones.Hips,
			HumanBodyBones.LeftUpperLeg,
			HumanBodyBones.RightUpperLeg,
			HumanBodyBones.LeftLowerLeg,
			HumanBodyBones.RightLowerLeg,
			HumanBodyBones.LeftFoot,
			HumanBodyBones.RightFoot,
			HumanBodyBones.Spine,
			HumanBodyBones.Chest,
			HumanBodyBones.Neck,
			HumanBodyBones.Head,
			HumanBodyBones.LeftShoulder,
			HumanBodyBones.RightShoulder,
			HumanBodyBones.LeftUpperArm,
			HumanBodyBones.RightUpperArm,
			HumanBodyBones.LeftLowerArm,
			HumanBodyBones.RightLowerArm,
			HumanBodyBones.LeftHand,
			HumanBodyBones.RightHand,
			HumanBodyBones.LeftToes,
			HumanBodyBones.RightToes
		};

		/// <summary>
		/// Because Smartsuit Pro is NED, and Unity is Left handed this can go one of two ways.
		/// I chose Unity Left Handed because it's easier on the hip bone rotation virtuals.
		/// </summary>
		/// <param name="vector">Vector.</param>
		public static Vector3 NED2Unity(Vector3 vector)
		{
			// (x, y, z) becomes (-x, -z, y): for example (1, 2, 3) gives (-1, -3, 2), and
			// Unity2NED turns that back into (1, 2, 3).
			return new Vector3(-vector.x, -vector.z, vector.y);
		}
		public static Vector3 NED2UnityPosition(Vector3 vector)
		{
			// Positions use a different mapping, (x, z, -y), so (1, 2, 3) gives (1, 3, -2).
			return new Vector3(vector.x, vector.z, -vector.y);
		}
		public static Quaternion NED2Unity(Quaternion rotation)
		{
			// A quaternion with any NaN component yields identity instead of a converted rotation.
			if (ValidationCheck(rotation))
				return ((NEDinUNITY(rotation)) * unitydefault);
			else
				return Quaternion.identity;
		}

		public static Vector3 Unity2NED(Vector3 vector)
		{
			return new Vector3(-vector.x, vector.z, -vector.y);
		}
		public static Quaternion Unity2NED(Quaternion rotation)
		{
            // Rebuilds the rotation from its forward and up axes passed through the vector
            // conversion, rather than by remapping components.
            return Quaternion.LookRotation(Unity2NED(rotation * Vector3.forward),
                Unity2NED(rotation * Vector3.up));
		}


		public static Quaternion UnityInNED(Quaternion rotation)
		{
			return new Quaternion(rotation.x, -rotation.z, rotation.y, rotation.w);
		}

		public static Quaternion NEDinUNITY(Quaternion rotation)
		{
			return new Quaternion(rotation.x, rotation.z, -rotation.y, rotation.w);
		}

		public static bool isEmpty (this Quaternion sRot) {
			// True only when all four components are zero, which is not the identity rotation (w =
			// 1).
			return sRot.x == 0 && sRot.y == 0 && sRot.z == 0 && sRot.w == 0;
		}

		public static bool ValidationCheck (this Vector3 vector3) {
			for (int i = 0; i < 3; i++) {
				if (float.IsNaN (vector3 [i]) || float.IsInfinity (vector3 [i]))
					return false;
			}
			return true;
		}

		public static bool ValidationCheck (this Quaternion quaternion) {
			for (int i = 0; i < 4; i++) {
				// Unlike the Vector3 check, infinite components pass here; only NaN fails.
				if (float.IsNaN (quaternion [i]))
					return false;
			}
			return true;
		}
        internal static BodyPose SmartsuitTpose()
        {
            BodyPose _pose = new BodyPose { };
            // Length is 19 and indices 0-18 are set; in HumanBodyMirrorBones order the toes sit at
            // 19 and 20 and are not part of this pose.
            _pose.Length = 19;

            Quaternion r = Quaternion.Euler(0, 0, 180);
            Quaternion x = Quaternion.Euler(90f, 0, -90f);
            Quaternion m = Quaternion.Euler(90f, 0, 90f);
            Quaternion h = Quaternion.Euler(0f, 90f, 0f);
            Quaternion l = Quaternion.Euler(0f, -90f, 0f);
            Quaternion b = Quaternion.Euler(90f, 180f, 0f);
            _pose.rotation[11] = Quaternion.Euler(0, 0, -90);
            _pose.rotation[12] = Quaternion.Euler(0, 0, 90);

            // In HumanBodyMirrorBones order, indices 0 and 7-10 are the hips, spine, chest, neck
            // and head, and all of them get the 180° Z roll. Arm indices 13, 15 and 17 are the
            // left side; 14, 16 and 18 are the right side.
            _pose.rotation[0] = r;
            _pose.rotation[7] = r;
            _pose.rotation[8] = r;
            _pose.rotation[9] = r;
            _pose.rotation[10] = r;

            _pose.rotation[13] = x;
            _pose.rotation[15] = x;
            _pose.rotation[17] = x;

            _pose.rotation[14] = m;
            _pose.rotation[16] = m;
            _pose.rotation[18] = m;

            _pose.rotation[1] = h;
            _pose.rotation[3] = h;
            _pose.rotation[5] = b;

            _pose.rotation[2] = l;
            _pose.rotation[4] = l;
            _pose.rotation[6] = b;

            _pose.forward = Vector3.forward;
            _pose.name = "SmartsuitTpose";
            return _pose;
        }
    }
}
