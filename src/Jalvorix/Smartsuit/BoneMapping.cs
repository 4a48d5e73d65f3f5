/*
 * Holds 21 humanoid bone Transforms set in the Unity inspector and exposes them as one array in a
 * fixed order: hips, legs and feet, spine through head, shoulders, arms and hands, then toes. This
 * order matches ReferenceSpace.HumanBodyMirrorBones, so the same index names the same bone in
 * both.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit
{
    [Serializable]
    public struct BoneMapping
    {
        [SerializeField] private Transform Hips;
        [SerializeField] private Transform LeftUpperLeg;
        [SerializeField] private Transform RightUpperLeg;
        [SerializeField] private Transform LeftLowerLeg;
        [SerializeField] private Transform RightLowerLeg;
        [SerializeField] private Transform LeftFoot;
        [SerializeField] private Transform RightFoot;

        [SerializeField] private Transform Spine;
        [SerializeField] private Transform Chest;
        [SerializeField] private Transform Neck;
        [SerializeField] private Transform Head;

        [SerializeField] private Transform LeftShoulder;
        [SerializeField] private Transform RightShoulder;
        [SerializeField] private Transform LeftUpperArm;
        [SerializeField] private Transform RightUpperArm;
        [SerializeField] private Transform LeftLowerArm;
        [SerializeField] private Transform RightLowerArm;
        [SerializeField] private Transform LeftHand;
        [SerializeField] private Transform RightHand;
        [SerializeField] private Transform LeftToe;
        [SerializeField] private Transform RightToe;

        /// <summary>
        /// Lazy cache for Bones; it has no SerializeField, so Unity does not save it and it starts
        /// out null.
        /// </summary>
        private Transform[] bones;

        public Transform[] Bones
        {
            get
            {
                // The array is built only on first read, so later changes to the serialized fields
                // do not show up in it. Every caller gets the same array instance, so writing into
                // it changes what later callers see. Because this is a struct, a copy that has not
                // yet read Bones builds its own array.
                if (bones == null)
                {
                    bones = new Transform[21];
                    bones[0] = Hips;
                    bones[1] = LeftUpperLeg;
                    bones[2] = RightUpperLeg;
                    bones[3] = LeftLowerLeg;
                    bones[4] = RightLowerLeg;
                    bones[5] = LeftFoot;
                    bones[6] = RightFoot;
                    bones[7] = Spine;
                    bones[8] = Chest;
                    bones[9] = Neck;
                    bones[10] = Head;
                    bones[11] = LeftShoulder;
                    bones[12] = RightShoulder;
                    bones[13] = LeftUpperArm;
                    bones[14] = RightUpperArm;
                    bones[15] = LeftLowerArm;
                    bones[16] = RightLowerArm;
                    bones[17] = LeftHand;
                    bones[18] = RightHand;
                    bones[19] = LeftToe;
                    bones[20] = RightToe;
                }
                return bones;
            }
        }
    }
}
