// Stand-in for the Unity engine: Animator and the humanoid types; bones are found by name in the placeholder rig.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Humanoid bones are found by name under the animator, and muscle values are held on the
    /// avatar without moving any bone, since nothing solves a pose.
    /// </summary>
    public enum HumanBodyBones
    {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
        LeftToes, RightToes, LeftEye, RightEye, Jaw,
        LeftThumbProximal, LeftThumbIntermediate, LeftThumbDistal, LeftIndexProximal, LeftIndexIntermediate, LeftIndexDistal,
        LeftMiddleProximal, LeftMiddleIntermediate, LeftMiddleDistal, LeftRingProximal, LeftRingIntermediate, LeftRingDistal,
        LeftLittleProximal, LeftLittleIntermediate, LeftLittleDistal,
        RightThumbProximal, RightThumbIntermediate, RightThumbDistal, RightIndexProximal, RightIndexIntermediate, RightIndexDistal,
        RightMiddleProximal, RightMiddleIntermediate, RightMiddleDistal, RightRingProximal, RightRingIntermediate, RightRingDistal,
        RightLittleProximal, RightLittleIntermediate, RightLittleDistal,
        UpperChest, LastBone
    }

    // A humanoid avatar stands for a model whose bones carry the HumanBodyBones names (after the model's
    // prefix, if any: "JalvorixGuy_Hips" is the hips).
    public class Avatar : Object
    {
        internal readonly float[] muscles = new float[HumanTrait.MuscleName.Length];
        internal Avatar(bool human) { isHuman = human; }
        public bool isHuman { get; private set; }
        /// <summary>
        /// Always true here, where Unity can report false for an avatar that did not build.
        /// </summary>
        public bool isValid { get { return true; } }
    }

    public class Animator : Behaviour
    {
        Avatar assigned;
        [NonSerialized] Avatar rig;

        // Without an assigned avatar, a rig with a bone named Hips under the animator is a humanoid model.
        public Avatar avatar
        {
            get
            {
                if (assigned) return assigned;
                if (!rig && Find(HumanBodyBones.Hips) != null) rig = new Avatar(true) { name = name + "Avatar" };
                return rig;
            }
            set { assigned = value; }
        }
        public bool isHuman { get { var a = avatar; return a != null && a.isHuman; } }

        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            if (humanBoneId < 0 || humanBoneId >= HumanBodyBones.LastBone) throw new IndexOutOfRangeException("humanBoneId");
            return isHuman ? Find(humanBoneId) : null;
        }

        Transform Find(HumanBodyBones bone)
        {
            var name = bone.ToString();
            return transform.Walk().Skip(1).FirstOrDefault(t => t.name == name || t.name.EndsWith("_" + name));
        }
    }

    public static class HumanTrait
    {
        static readonly string[] fingers = { "Thumb", "Index", "Middle", "Ring", "Little" };

        public static readonly string[] MuscleName = new[] { "Spine", "Chest", "UpperChest" }
            .SelectMany(p => new[] { p + " Front-Back", p + " Left-Right", p + " Twist Left-Right" })
            .Concat(new[] { "Neck", "Head" }.SelectMany(p => new[] { p + " Nod Down-Up", p + " Tilt Left-Right", p + " Turn Left-Right" }))
            .Concat(new[] { "Left", "Right" }.SelectMany(s => new[] { s + " Eye Down-Up", s + " Eye In-Out" }))
            .Concat(new[] { "Jaw Close", "Jaw Left-Right" })
            .Concat(new[] { "Left", "Right" }.SelectMany(s => new[] { " Upper Leg Front-Back", " Upper Leg In-Out", " Upper Leg Twist In-Out",
                " Lower Leg Stretch", " Lower Leg Twist In-Out", " Foot Up-Down", " Foot Twist In-Out", " Toes Up-Down" }.Select(m => s + m)))
            .Concat(new[] { "Left", "Right" }.SelectMany(s => new[] { " Shoulder Down-Up", " Shoulder Front-Back", " Arm Down-Up", " Arm Front-Back",
                " Arm Twist In-Out", " Forearm Stretch", " Forearm Twist In-Out", " Hand Down-Up", " Hand In-Out" }.Select(m => s + m)))
            .Concat(new[] { "Left", "Right" }.SelectMany(s => fingers.SelectMany(f => new[] { ".1 Stretched", ".Spread", ".2 Stretched", ".3 Stretched" }
                .Select(m => s + "Hand." + f + m))))
            .ToArray();
    }

    public struct HumanPose
    {
        public float[] muscles;
    }

    // Holds the avatar's muscle values: there is no muscle solver to turn them into bone rotations.
    public class HumanPoseHandler : IDisposable
    {
        readonly Avatar avatar;
        /// <summary>
        /// The root is ignored: Unity's handler reads and writes the bone transforms under it,
        /// while this one works only on the avatar's stored muscle array.
        /// </summary>
        public HumanPoseHandler(Avatar avatar, Transform root)
        {
            if (avatar == null || !avatar.isHuman) throw new ArgumentException("HumanPoseHandler needs a humanoid avatar");
            this.avatar = avatar;
        }
        /// <summary>
        /// Returns a copy of the values last set, all zero at first, not a pose read from the bones
        /// as in Unity.
        /// </summary>
        public void GetHumanPose(ref HumanPose humanPose) { humanPose.muscles = (float[])avatar.muscles.Clone(); }
        public void SetHumanPose(ref HumanPose humanPose) { Array.Copy(humanPose.muscles, avatar.muscles, Math.Min(humanPose.muscles.Length, avatar.muscles.Length)); }
        public void Dispose() { }
    }
}
