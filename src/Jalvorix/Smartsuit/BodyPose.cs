using UnityEngine;

namespace Jalvorix.Smartsuit
{
    /// <summary>
    /// A stored pose: one world rotation per bone (HumanBodyBones order), the hip position and the
    /// facing. Offsets from a reference pose turn sensor rotations into bone rotations.
    /// </summary>
    public struct BodyPose
    {
        public string name;
        public Quaternion[] rotation;
        public Vector3 hip;
        public Vector3 forward;

        public int Length
        {
            get { return rotation == null ? 0 : rotation.Length; }
            set { rotation = new Quaternion[value]; }
        }

        public void store(Transform[] bones)
        {
            Length = bones.Length;
            for (int i = 0; i < bones.Length; i++)
                rotation[i] = bones[i] != null ? bones[i].rotation : Quaternion.identity;
            if (bones.Length > 0 && bones[0] != null)
                hip = bones[0].position;
        }

        public void applyPoseTo(Transform[] bones)
        {
            for (int i = 0; i < bones.Length && i < Length; i++)
                if (bones[i] != null)
                    bones[i].rotation = rotation[i];
            if (bones.Length > 0 && bones[0] != null)
                bones[0].position = hip;
        }

        /// <summary>
        /// For each bone the reference has: the rotation that takes the reference's rotation to
        /// this pose's, so that reference * offset = this pose.
        /// </summary>
        public Quaternion[] ExtractRotationOffsets(BodyPose reference)
        {
            var offsets = new Quaternion[Mathf.Min(Length, reference.Length)];
            for (int i = 0; i < offsets.Length; i++)
                offsets[i] = Quaternion.Inverse(reference.rotation[i]) * rotation[i];
            return offsets;
        }
    }
}
