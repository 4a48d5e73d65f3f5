/*
 * Draws debug geometry every frame for each sensor in the current state. Each sensor gets a mesh
 * placed at its magnetometer vector converted from NED to Unity space, an optional bone mesh
 * offset along the sensor's up axis, and an arrow along its gyro vector. Sensors flagged with
 * magnetic interference, or whose address byte prints as A0 to A3, get material2 and stay out of
 * the average. The rest are averaged into one arrow drawn with material3 at the mean position.
 * OnGUI runs the same loop to label each sensor with its hex address and each arrow with its
 * squared gyro magnitude.
 */
using Jalvorix.Structs;
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Renders sensors as meshes, can also be used to display imu to bone positions.
    /// </summary>
    public class SensorPositions : SmartsuitLinked<SmartsuitStudioActor>
    {
        /// <summary>
        /// Each meshGroup is drawn only while its Ready flag is true.
        /// </summary>
        public meshGroup sensor;
        public meshGroup bone;
        public meshGroup arrow;
        public float size = 0.4f;
        public bool showbone = true;
        public bool showimu = true;
        public bool showArrow = true;

        void LateUpdate()
        {
            // All drawing here, bones and arrows included, is skipped until the sensor mesh is
            // ready.
            if (sensor.Ready)
            {
                // Draw a sensor
                var avrgSum = Vector3.zero;
                var mergSum = Vector3.zero;
                var j = 0;
                for (int i = 0; i < currentState.Size; i++)
                {
                    // The drawn position is the magnetometer vector mapped into Unity space, not
                    // the sensor's UnityPosition.
                    var mergPos = ReferenceSpace.NED2Unity(currentState.sensors[i].magnetometer);
                    mergSum += mergPos;
                    var rot = currentState.sensors[i].UnityQuaternion;
                    if (sensor.Ready && showimu)
                    {
                        Graphics.DrawMesh(sensor.mesh, mergPos, rot, sensor.material, 0);
                    }

                    if (bone.Ready && showbone)
                    {
                        // draw bone
                        var offsetUp = rot * Vector3.up * mahSize(i);

                        // The bone sits at the sensor plus an up offset of length mahSize(i), is
                        // turned 90° about X from the sensor rotation, and is scaled uniformly by
                        // the same length.
                        var boneMatrix = Matrix4x4.TRS(mergPos + offsetUp, rot * Quaternion.Euler(90, 0, 0), Vector3.one * mahSize(i));

                        Graphics.DrawMesh(bone.mesh, boneMatrix, bone.material, 0);
                    }

                    // draw arrow
                    if (arrow.Ready && showArrow)
                    {
                        var arrowrot = Quaternion.LookRotation(ReferenceSpace.NED2Unity(currentState.sensors[i].gyro));
                        // The arrow's Z scale is the squared gyro magnitude, so a gyro of (0,3,4)
                        // gives an arrow 25 units long.
                        var arrowMatrix = Matrix4x4.TRS(mergPos, arrowrot, new Vector3(1, 1, currentState.sensors[i].gyro.sqrMagnitude));

                        var sCommand = BitConverter.ToString(new byte[] { currentState.sensors[i].command });
                        var sAddr = BitConverter.ToString(new byte[] { currentState.sensors[i].addr });
                        // BitConverter.ToString on one byte yields two uppercase hex digits, so an
                        // addr of 0xA2 compares equal to "A2".
                        if (currentState.sensors[i].MagneticInterference || "A0" == sAddr || "A1" == sAddr || "A2" == sAddr || "A3" == sAddr)
                        {
                            Graphics.DrawMesh(arrow.mesh, arrowMatrix, arrow.material2, 0);

                        }
                        else
                        {
                            // j counts only the arrows that enter the average.
                            avrgSum += ReferenceSpace.NED2Unity(currentState.sensors[i].gyro);
                            Graphics.DrawMesh(arrow.mesh, arrowMatrix, arrow.material, 0);
                            j++;
                        }

                    }

                }

                // The mean position divides by every sensor, but the mean gyro divides by the
                // included count j.
                if (showArrow)
                {
                    // Draw average arrow
                    mergSum /= (float)currentState.Size;
                    // Two included gyros of (2,0,0) and (0,2,0) average to (1,1,0), giving an
                    // arrow of length 2.
                    avrgSum /= j;
                    var arrowrot = Quaternion.LookRotation(avrgSum);
                    var arrowMatrix = Matrix4x4.TRS(mergSum, arrowrot, new Vector3(1, 1, avrgSum.sqrMagnitude));
                    Graphics.DrawMesh(arrow.mesh, arrowMatrix, arrow.material3, 0);

                }
            }
        }

        private void OnGUI()
        {
            GUI.color = Color.green;

            var avrgSum = Vector3.zero;
            var mergSum = Vector3.zero;
            var j = 0;
            for (int i = 0; i < currentState.Size; i++)
            {
                var mergPos = ReferenceSpace.NED2Unity(currentState.sensors[i].magnetometer);
                // WorldToScreenPoint has its origin at the bottom-left and GUI rects at the
                // top-left, so y is flipped on the next line.
                var screenMergPos = Camera.main.WorldToScreenPoint(mergPos);
                screenMergPos.y = Screen.height - screenMergPos.y;

                var sAddr = BitConverter.ToString(new byte[] { currentState.sensors[i].addr });
                GUI.Label(new Rect(screenMergPos.x - 10, screenMergPos.y - 10, 20, 20), sAddr);
                if (arrow.Ready && showArrow)
                {
                    mergSum += ReferenceSpace.NED2Unity(currentState.sensors[i].magnetometer);
                    // The label sits at the sensor position plus the raw gyro vector, not at the
                    // scaled arrow tip.
                    var gyroPos = Camera.main.WorldToScreenPoint(ReferenceSpace.NED2Unity(currentState.sensors[i].magnetometer) + ReferenceSpace.NED2Unity(currentState.sensors[i].gyro));
                    gyroPos.y = Screen.height - gyroPos.y;
                    // Both branches print the same label; only the else branch adds the gyro to
                    // the average.
                    if (currentState.sensors[i].MagneticInterference || "A0" == sAddr || "A1" == sAddr || "A2" == sAddr || "A3" == sAddr)
                    {
                        GUI.Label(new Rect(gyroPos.x - 10, gyroPos.y - 10, 200, 20), ReferenceSpace.NED2Unity(currentState.sensors[i].gyro).sqrMagnitude.ToString("0.00"));

                    }
                    else
                    {
                        avrgSum += ReferenceSpace.NED2Unity(currentState.sensors[i].gyro);
                        GUI.Label(new Rect(gyroPos.x - 10, gyroPos.y - 10, 200, 20), ReferenceSpace.NED2Unity(currentState.sensors[i].gyro).sqrMagnitude.ToString("0.00"));
                        j++;
                    }
                }
            }
            // The mean label is placed at the mean position plus the mean gyro, and it shows that
            // vector's squared length.
            if (showArrow)
            {
                // draw average length
                mergSum /= (float)currentState.Size;
                avrgSum /= j;
                var wholepos = Camera.main.WorldToScreenPoint(mergSum + avrgSum);
                wholepos.y = Screen.height - wholepos.y;
                GUI.Label(new Rect(wholepos.x - 10, wholepos.y - 10, 200, 20), avrgSum.sqrMagnitude.ToString("0.00"));

            }
        }

        /// <summary>
        /// returns the length used for the offset bone rendering
        /// </summary>
        /// <returns></returns>
        float mahSize(int index)
        {
            // For the listed indices the length is the distance from this sensor's UnityPosition
            // to the previous index's, so index 7 measures from sensor 6 to sensor 7. Index 0
            // returns 0.1, indices 1 and 16 return 0.4, and any other index falls back to size.
            switch (index)
            {
                case 0: // belt
                    return 0.1f;

                case 1: // bottom spine
                case 16: // root leg
                    return 0.4f;

                case 2: // Mid
                case 3: // middle spine
                case 6: // R thigh
                case 7: // R Shin
                case 8: // R foot
                case 12: // L thigh
                case 13: // L shin
                case 14: // L foot
                case 17: // R shin leg
                case 18: // L shin leg
                    return Vector3.Distance(currentState.sensors[index].UnityPosition, currentState.sensors[index - 1].UnityPosition);

                default:
                    return size;
            }
        }
    }
}
