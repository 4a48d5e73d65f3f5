using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;


namespace SmartsuitSDK.EngineWrappers
{
    /// <summary>
    /// FbxExporter class holds all the necessary data about
    /// the bones that can be exported. It also contains
    /// interop functions that are necessary for it to call into
    /// C++ lib.
    /// </summary>
    public class FbxExporter
    {
        /// <summary>
        /// Holds info about a single bone with the position and orientation.
        /// </summary>
        public struct SensorData
        {
            /// <summary>
            /// ID of the branch.
            /// </summary>
            public byte branchID;

            /// <summary>
            /// ID of the position on the branch.
            /// </summary>
            public byte positionID;

            /// <summary>
            /// The type of the bone.
            ///
            /// 0 - internal node
            /// 1 - terminal node
            /// 2 - user defined node
            /// </summary>
            public byte nodeType;

            /// <summary>
            /// Millisecond timestamp.
            /// </summary>
            public uint timestampMillis;

            /// <summary>
            /// Bone quaternion.
            /// </summary>
            public float quaternionX, quaternionY, quaternionZ, quaternionW;

            /// <summary>
            /// Bone position.
            /// </summary>
            public float posX, posY, posZ;
        };

        /// <summary>
        /// Returns the clip ID for a humanoid bone.
        /// </summary>
        public static int GetIDForBone(HumanBodyBones b)
        {
            // Maps Unity humanoid bones to clip indices 0 to 20; any bone not listed returns
            // SMARTBONE_SIZE (21), which is one past the last valid clip.
            switch (b)
            {
                case HumanBodyBones.Hips:           return SMARTBONE_HIPS;
                case HumanBodyBones.LeftUpperLeg:   return SMARTBONE_LEFTTHIGH;
                case HumanBodyBones.LeftLowerLeg:   return SMARTBONE_LEFTSHIN;
                case HumanBodyBones.LeftFoot:       return SMARTBONE_LEFTFOOT;
                case HumanBodyBones.LeftToes:       return SMARTBONE_LEFTTOE;
                case HumanBodyBones.RightUpperLeg:  return SMARTBONE_RIGHTTHIGH;
                case HumanBodyBones.RightLowerLeg:  return SMARTBONE_RIGHTSHIN;
                case HumanBodyBones.RightFoot:      return SMARTBONE_RIGHTFOOT;
                case HumanBodyBones.RightToes:      return SMARTBONE_RIGHTTOE;
                case HumanBodyBones.Spine:          return SMARTBONE_STOMACH;
                case HumanBodyBones.Chest:          return SMARTBONE_CHEST;
                case HumanBodyBones.LeftShoulder:   return SMARTBONE_LEFTSHOULDER;
                case HumanBodyBones.LeftUpperArm:   return SMARTBONE_LEFTUPPERARM;
                case HumanBodyBones.LeftLowerArm:   return SMARTBONE_LEFTLOWERARM;
                case HumanBodyBones.LeftHand:       return SMARTBONE_LEFTHAND;
                case HumanBodyBones.Neck:           return SMARTBONE_NECK;
                case HumanBodyBones.Head:           return SMARTBONE_HEAD;
                case HumanBodyBones.RightShoulder:  return SMARTBONE_RIGHTSHOULDER;
                case HumanBodyBones.RightUpperArm:  return SMARTBONE_RIGHTUPPERARM;
                case HumanBodyBones.RightLowerArm:  return SMARTBONE_RIGHTLOWERARM;
                case HumanBodyBones.RightHand:      return SMARTBONE_RIGHTHAND;
                default:                            return SMARTBONE_SIZE;
            }
        }

        #region C-Interop

        /// <summary>
        /// Native entry points are Cdecl; the struct below is passed by reference, so its field
        /// order and types must match the native layout.
        /// </summary>
        [DllImport("FbxComponentCPP.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern System.IntPtr SmartFbxExporter_New(int clipsCount);

        [DllImport("FbxComponentCPP.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DestroyFbxExporter(System.IntPtr exporter);

        [DllImport("FbxComponentCPP.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool AddAnimationKey(System.IntPtr exporter, int index, ref SensorData data);

        [DllImport("FbxComponentCPP.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool ExportAnimation(System.IntPtr exporter, int fileFormat, StringBuilder filename);

        [DllImport("FbxComponentCPP.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int TestInt();

        #endregion

        /// <summary>
        /// Clip indices are consecutive from 0, so inserting or reordering a constant shifts every
        /// bone after it, and SMARTBONE_SIZE is always the bone count (21).
        /// </summary>
        public const int SMARTBONE_HIPS           = 0;
        public const int SMARTBONE_LEFTTHIGH      = SMARTBONE_HIPS          + 1;
        public const int SMARTBONE_LEFTSHIN       = SMARTBONE_LEFTTHIGH     + 1;
        public const int SMARTBONE_LEFTFOOT       = SMARTBONE_LEFTSHIN      + 1;
        public const int SMARTBONE_LEFTTOE        = SMARTBONE_LEFTFOOT      + 1;
        public const int SMARTBONE_RIGHTTHIGH     = SMARTBONE_LEFTTOE       + 1;
        public const int SMARTBONE_RIGHTSHIN      = SMARTBONE_RIGHTTHIGH    + 1;
        public const int SMARTBONE_RIGHTFOOT      = SMARTBONE_RIGHTSHIN     + 1;
        public const int SMARTBONE_RIGHTTOE       = SMARTBONE_RIGHTFOOT     + 1;
        public const int SMARTBONE_STOMACH        = SMARTBONE_RIGHTTOE      + 1;
        public const int SMARTBONE_CHEST          = SMARTBONE_STOMACH       + 1;
        public const int SMARTBONE_LEFTSHOULDER   = SMARTBONE_CHEST         + 1;
        public const int SMARTBONE_LEFTUPPERARM   = SMARTBONE_LEFTSHOULDER  + 1;
        public const int SMARTBONE_LEFTLOWERARM   = SMARTBONE_LEFTUPPERARM  + 1;
        public const int SMARTBONE_LEFTHAND       = SMARTBONE_LEFTLOWERARM  + 1;
        public const int SMARTBONE_NECK           = SMARTBONE_LEFTHAND      + 1;
        public const int SMARTBONE_HEAD           = SMARTBONE_NECK          + 1;
        public const int SMARTBONE_RIGHTSHOULDER  = SMARTBONE_HEAD          + 1;
        public const int SMARTBONE_RIGHTUPPERARM  = SMARTBONE_RIGHTSHOULDER + 1;
        public const int SMARTBONE_RIGHTLOWERARM  = SMARTBONE_RIGHTUPPERARM + 1;
        public const int SMARTBONE_RIGHTHAND      = SMARTBONE_RIGHTLOWERARM + 1;
        public const int SMARTBONE_SIZE           = SMARTBONE_RIGHTHAND     + 1;

        /// <summary>
        /// Native handle; it is valid from construction until Destroy and must not be used after
        /// Destroy.
        /// </summary>
        private IntPtr objC;

        /// <summary>
        /// Instantiates a new FBXExporter and prepares it to export a certain amount of animation clips.
        /// Every clip corresponds to a single bone.
        /// </summary>
        public FbxExporter(int clipsCount)
        {
            // clipsCount sets how many clips the native side holds; clip indices passed later
            // should stay below it.
            objC = SmartFbxExporter_New(clipsCount);
        }

        /// <summary>
        /// Adds the data to a certain clip.
        /// </summary>
        public bool AddClipKey(int clipIndex, SensorData data)
        {
            // The native result is ignored, so this always returns true even if adding the key
            // failed.
            AddAnimationKey(objC, clipIndex, ref data);
            return true;
        }

        /// <summary>
        /// An IEnumerable version for addClipKey.
        /// </summary>
        public bool AddClipKeys(int clipIndex, IEnumerable<SensorData> data)
        {
            Debug.Log("AddClipKeys");
            foreach (SensorData d in data)
                AddClipKey(clipIndex, d);

            return true;
        }


        /// <summary>
        /// Exports the animation to the disk.
        /// </summary>
        /// <param name="fileFormat"></param> - The file format. Can be FBX/BVH (Even though we call it Fbx we write BVH)
        /// <param name="filename"></param> - The complete path where to save the file.
        public bool Export(int fileFormat, string filename)
        {
            Debug.Log("Export");
            // The path is handed to native code as a StringBuilder.
            var builder = new System.Text.StringBuilder(filename);
            return ExportAnimation(objC, fileFormat, builder);
        }

        /// <summary>
        /// Destroys the FbxExporter and destroy memory associated with it.
        /// </summary>
        public void Destroy()
        {
            Debug.Log("Destroy");
            // Calling this twice, or using the object afterwards, passes a released handle to
            // native code.
            DestroyFbxExporter(objC);
        }

        /// <summary>
        /// Produces 100 synthetic keys spaced 33 ms apart (roughly 30 fps): key 0 at 0 ms, key 99
        /// at 3267 ms, with Y and posY rising by 1 per key.
        /// </summary>
        public static SensorData[] GetTestData()
        {
            int count = 100;
            SensorData[] sensors = new SensorData[count];

            float g = 0f;
            uint time = 0;
            for (int x = 0; x < count; x++)
            {
                SensorData dt = new SensorData();
                dt.branchID = 1;
                dt.positionID = 1;
                dt.nodeType = 0;
                dt.timestampMillis = time;
                dt.quaternionX = 0f;
                dt.quaternionY = g;
                dt.quaternionZ = 0;
                dt.quaternionW = 0f;
                dt.posX = 0;
                dt.posY = g;
                dt.posZ = 0;

                g += 1f;
                time += 33;

                sensors[x] = dt;
            }

            return sensors;
        }
    }
}
