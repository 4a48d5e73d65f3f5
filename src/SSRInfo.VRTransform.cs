/*
 * Holds the head and two controller poses at one timestamp, packs them to and from a fixed 88-byte
 * block, and blends them by time. ToBytes and FromBytes share one field order: the timestamp, then
 * position xyz and rotation xyzw for the head, left and right. Any change to the layout must be
 * made to both. GetValue exposes the timestamp as the searchable value.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

public partial class SSRInfo
{
    public partial struct VRTransform:IFloatSearchable
    {
        public float timestamp;
        public Vector3 headPosition, leftControllerPosition, rightControllerPosition;
        public Quaternion headRotation, leftControllerRotation, rightControllerRotation;

        public byte[] ToBytes()
        {
            // 22 floats of 4 bytes each: the timestamp plus 7 values for each of the three poses.
            byte[] b = new byte[88];

            int offset = 0;

            // BitConverter writes floats in the machine's native byte order, so reader and writer
            // must share endianness.
            offset = AppendFloat(ref b, timestamp, offset);
            offset = AppendFloat(ref b, headPosition.x, offset);
            offset = AppendFloat(ref b, headPosition.y, offset);
            offset = AppendFloat(ref b, headPosition.z, offset);
            offset = AppendFloat(ref b, headRotation.x, offset);
            offset = AppendFloat(ref b, headRotation.y, offset);
            offset = AppendFloat(ref b, headRotation.z, offset);
            offset = AppendFloat(ref b, headRotation.w, offset);
            offset = AppendFloat(ref b, leftControllerPosition.x, offset);
            offset = AppendFloat(ref b, leftControllerPosition.y, offset);
            offset = AppendFloat(ref b, leftControllerPosition.z, offset);
            offset = AppendFloat(ref b, leftControllerRotation.x, offset);
            offset = AppendFloat(ref b, leftControllerRotation.y, offset);
            offset = AppendFloat(ref b, leftControllerRotation.z, offset);
            offset = AppendFloat(ref b, leftControllerRotation.w, offset);
            offset = AppendFloat(ref b, rightControllerPosition.x, offset);
            offset = AppendFloat(ref b, rightControllerPosition.y, offset);
            offset = AppendFloat(ref b, rightControllerPosition.z, offset);
            offset = AppendFloat(ref b, rightControllerRotation.x, offset);
            offset = AppendFloat(ref b, rightControllerRotation.y, offset);
            offset = AppendFloat(ref b, rightControllerRotation.z, offset);
            offset = AppendFloat(ref b, rightControllerRotation.w, offset);

            return b;
        }
        /// <summary>
        /// Copies the four bytes of val at offset and returns the offset just past them, so calls
        /// can be chained.
        /// </summary>
        public int AppendFloat(ref byte[] destination, float val, int offset)
        {
            byte[] conv = BitConverter.GetBytes(val);
            Buffer.BlockCopy(conv, 0, destination, offset, conv.Length);

            return offset += conv.Length;
        }
        /// <summary>
        /// Reads 88 bytes from startIndex; BitConverter throws if fewer bytes remain.
        /// </summary>
        public static VRTransform FromBytes(byte[] bytes, int startIndex)
        {
            VRTransform trans = new VRTransform();

            int offset = startIndex;

            trans.timestamp = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.headPosition.x = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.headPosition.y = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.headPosition.z = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.headRotation.x = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.headRotation.y = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.headRotation.z = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.headRotation.w = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.leftControllerPosition.x = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.leftControllerPosition.y = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.leftControllerPosition.z = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.leftControllerRotation.x = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.leftControllerRotation.y = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.leftControllerRotation.z = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.leftControllerRotation.w = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.rightControllerPosition.x = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.rightControllerPosition.y = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.rightControllerPosition.z = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.rightControllerRotation.x = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.rightControllerRotation.y = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.rightControllerRotation.z = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            trans.rightControllerRotation.w = BitConverter.ToSingle(bytes, offset);
            offset += 4;

            return trans;
        }
        public static VRTransform Lerp(VRTransform a, VRTransform b, float time)
        {
            VRTransform c = new VRTransform();

            // Stores the requested time, not the clamped one: with timestamps 10 and 20 and a time
            // of 25, t is 1 and the poses equal b, yet the timestamp reads 25.
            c.timestamp = time;
            // Returns 0 when both timestamps are equal, which gives a's poses.
            var t = Mathf.InverseLerp(a.timestamp, b.timestamp, time);

            c.headPosition = Vector3.Lerp(a.headPosition, b.headPosition, t);
            // Quaternion.Lerp normalises its result, so rotations stay unit length.
            c.headRotation = Quaternion.Lerp(a.headRotation, b.headRotation, t);
            c.leftControllerPosition = Vector3.Lerp(a.leftControllerPosition, b.leftControllerPosition, t);
            c.leftControllerRotation = Quaternion.Lerp(a.leftControllerRotation, b.leftControllerRotation, t);
            c.rightControllerPosition = Vector3.Lerp(a.rightControllerPosition, b.rightControllerPosition, t);
            c.rightControllerRotation = Quaternion.Lerp(a.rightControllerRotation, b.rightControllerRotation, t);
            return c;
        }
        public float GetValue()
        {
            return timestamp;
        }
    }
}
