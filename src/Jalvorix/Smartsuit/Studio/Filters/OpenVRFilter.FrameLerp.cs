/*
 * Interpolation for OpenVR tracking samples: Deviceframe.Lerp turns an absolute time into a blend
 * fraction and applies it to the head and both hands through Motionframe.Lerp.
 */
using UnityEngine;


namespace Jalvorix.Smartsuit.Studio.Filters
{
    [FilterClass("OpenVR Position", true, 10, true, FilterGroup.NONE, FilterSuitBodyModelMode.NONE, FilterSuitDataMode.NONE)]
    public partial class OpenVRFilter : Filter
    {
        partial struct Motionframe
        {
            public static Motionframe Lerp(Motionframe a, Motionframe b, float t)
            {
                return new Motionframe
                {
                    position = Vector3.Lerp(a.position, b.position, t),
                    rotation = Quaternion.Lerp(a.rotation, b.rotation, t),
                };
            }
        }

        partial struct Deviceframe
        {
            public static Deviceframe Lerp(Deviceframe a, Deviceframe b, float time)
            {
                // Clamped to 0..1, so out-of-range times give an endpoint; frames at 1 and 3 with
                // time 2 give 0.5, and equal frame times give a.
                float f = Mathf.InverseLerp(a.time, b.time, time);
                return new Deviceframe
                {
                    time = Mathf.Lerp(a.time, b.time, f),
                    head = Motionframe.Lerp(a.head, b.head, f),
                    left = Motionframe.Lerp(a.left, b.left, f),
                    right = Motionframe.Lerp(a.right, b.right, f),
                };
            }
        }
    }
}
