/*
 * Draws the raw readings of one suit sensor each frame and keeps smoothed figures of them in
 * public fields. Update picks the sensor at index from the current state and skips when there are
 * none. DrawMCU then draws acceleration, magnetic field and orientation at this object's position
 * and updates the averages.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class RawSensorDisplay : SmartsuitLinked<SmartsuitStudioActor> {
        public Jalvorix.Structs.meshGroup _VirtualSensor;
        public int index;
        public float Inclination = 90f;
        public float MagIntensity = 1f;
        public float AccIntensity = 1f;
        public float accTilt;
        public float magTilt;

        void DrawMCU(MCU mcu, Vector3 position) {
            Vector3 acceleration = mcu.UnityAcceleration;
            Vector3 magnetometer = mcu.UnityMagnetometer;
            Quaternion quaternion = mcu.UnityQuaternion;

            Debug.DrawLine(position, position + acceleration, Color.cyan);
            Debug.DrawLine(position, position + magnetometer, Color.magenta);

            Draw.Axis(position, quaternion, Color.black, 0);

            float tiltAccel = Vector3.Angle(acceleration, Vector3.up);
            float tiltMag = Vector3.Angle(magnetometer, Vector3.up);
            // Angle between acceleration and magnetic field minus 90, so an angle of 150° gives
            // 60.
            float inclination = Vector3.Angle(acceleration, magnetometer) - 90;

            // Each frame moves a value a fixed fraction toward its new reading: 1/60 for
            // inclination, 0.005 for the intensities and 0.02 for the tilts. The smoothing speed
            // therefore depends on the frame rate.
            Inclination = Mathf.Lerp(Inclination , inclination , 1f / 60f);
            AccIntensity = Mathf.Lerp(AccIntensity ,(acceleration.magnitude) , 0.005f);
            MagIntensity = Mathf.Lerp(MagIntensity , (magnetometer.magnitude) , 0.005f);

            accTilt = Mathf.Lerp(accTilt , tiltAccel , 0.02f);
            magTilt = Mathf.Lerp(magTilt , tiltMag , 0.02f);
        }

        void Update() {
            if (currentState.Size == 0) {
                return;
            }

            DrawMCU(currentState.sensors[index],
                    this.transform.position);
        }

    }
}
