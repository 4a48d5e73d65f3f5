/*
 * On every received frame, sends each sensor's id, remapped rotation and acceleration through an
 * OSCForward component.
 */
using UnityEngine;
using UniOSC;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(OSCForward))]

    public class SmartSuitOscForward : SmartsuitLinked<SmartsuitStudioActor>
    {
        public OSCForward oscforward;
        public Vector3 worldRotation = new Vector3(90, 0, 0);
        public Vector3 localRotation = new Vector3(0, 0, -90);
        public override void FrameReceived(ref Frame hub)
        {
            // The base call runs first; the loop then reads currentState.sensors.
            base.FrameReceived(ref hub);

            foreach (MCU sensor in currentState.sensors)
            {
                // worldRotation multiplies on the left, acting in the outer frame. localRotation
                // multiplies on the right, acting in the sensor's own frame.
                oscforward.SendSensorData(sensor.HEX, Quaternion.Euler(worldRotation) * sensor.UnityQuaternion * Quaternion.Euler(localRotation), sensor.UnityAcceleration);
            }
        }
        public void Reset()
        {
            // The editor calls Reset when the component is added or reset, and it sets the OSC
            // address pattern on OSCForward.
            GetComponent<OSCForward>().oscOutAddress = "/jalvorix-udoo1/sensor";
        }
    }
}
