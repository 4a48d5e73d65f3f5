/*
 * Each frame draws a marker mesh at every sensor, placed at heading*position - offset, where
 * heading is the actor's yaw about Y. Pressing offsetKey stores each sensor's current unrotated
 * position as its offset.
 */
using Jalvorix.Structs;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class SmartSuitPositionViz : SmartsuitLinked<SmartsuitStudioActor>
    {
        public meshGroup marker;
        Vector3[] offsets;
        public KeyCode offsetKey = KeyCode.H;
        public SmartSuitPositionViz()
        {
            offsets = new Vector3[19];
        }

        void Update()
        {

            if (marker.Ready)
                if (currentState.name != string.Empty)
                {
                    var heading = Quaternion.Euler(0, actor.Heading, 0);
                    // A change in sensor count replaces the array with zeros, discarding the
                    // captured offsets.
                    if (offsets.Length != currentState.Size)
                    {
                        offsets = new Vector3[currentState.Size];
                    }
                    for (int i = 0; i < currentState.Size; i++)
                    {
                        var rootpos = currentState.sensors[i].UnityPosition;

                        // GetKeyDown stays true for the whole frame, so every sensor's offset is
                        // captured in the same frame.
                        if (UnityEngine.Input.GetKeyDown(offsetKey))
                        {
                            var root = Vector3.zero;

                            offsets[i] = rootpos - root;

                            Debug.Log(this.name + root.ToString());
                        }

                        var rot = currentState.sensors[i].UnityQuaternion;
                        Graphics.DrawMesh(marker.mesh, heading * rootpos - offsets[i], rot, marker.material, 0);
                    }
                }
        }
    }
}
