/*
 * Buffers VR device frames, each holding a time plus head, left and right poses, alongside arrays
 * of left and right points and wrist and hip vectors.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public partial class OpenVRFilter
    {
        Deviceframe[] vrBuffer;
        Vector3[] leftVR, rightVR;
        Vector3 leftwrist, rightwrist, averagehips, realleft, realright;

        partial struct Motionframe
        {
            public Vector3 position;
            public Quaternion rotation;
        }

        partial struct Deviceframe
        {
            public float time;
            public Motionframe head, left, right;
        }
    }
}
