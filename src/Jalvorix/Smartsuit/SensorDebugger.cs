/*
 * Fuses the positions and rotations of every sensor in each received suit frame into one pose for
 * this object's transform, and shows the raw frame on screen. Rotation is a running blend of all
 * sensor rotations. Position averages a motion prediction with the root position implied by each
 * slow-moving sensor. Each sensor's offset is then re-aligned so the next frame measures movement
 * relative to the new pose. Per-sensor state persists in the sensors array between frames and is
 * rebuilt whenever the sensor count changes.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Networking;

namespace Jalvorix.Smartsuit
{
    public class SensorDebugger : SensorReceiver
    {
        public bool isPlayback;
        public bool gui = false;
        public uint SensorAddr;
        public Transform[] mcuMarkers;
        public string ip;
        public int mode = 1;
        public float speedscale = 1;
        public float thresh = 1;

        struct jalvorixMCU
        {
            public Vector3 UniPosition, MCUposition, worldOffset, positionOffset;
            public float speed;
            public bool reliable;
        }
        jalvorixMCU[] sensors;
        Frame LastFrame;
        Vector3 velocity;

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
        }

        internal override void OnFrameReceived(ref Frame hub)
        {
            Transform root = this.transform;
            // A change in sensor count discards all per-sensor offsets and speeds, so the first
            // frame after it starts from zeroed state.
            if (this.sensors == null || this.sensors.Length != hub.Size)
            {
                this.sensors = new jalvorixMCU[hub.Size];
            }
            // Stored before the marker check, so OnGUI still shows frames when no markers are
            // assigned.
            this.LastFrame = hub;

            if (this.mcuMarkers.Length == 0)
                return;

            ip = hub.ipAddress.ToString();

            float maxSensorSpeed = 0;
            //1. calculate rotations
            Vector3 targetPos = root.position + this.velocity;
            // The prediction (current position plus last frame's motion) counts as the first
            // sample, so with no qualifying sensors the object keeps moving at its last velocity.
            int avgCount = 1;
            for (int s = 0; s < hub.Size; s++)
            {
                Quaternion roote = hub.sensors[s].UnityQuaternion;
                // Lerp weight 1/(s+1) builds a running average: sensor 0 gets weight 1 and
                // replaces the old rotation, sensor 1 gets 0.5, sensor 2 one third, so each sensor
                // ends with roughly equal influence.
                root.rotation = Quaternion.Lerp(root.rotation, roote, 1f / (s + 1));
            }

            for (int s = 0; s < hub.Size; s++)
            {
                Vector3 oldPos = this.sensors[s].UniPosition;
                this.sensors[s].MCUposition = hub.sensors[s].UnityPosition;
                this.sensors[s].UniPosition =  this.sensors[s].MCUposition - this.sensors[s].worldOffset;
                // Speed is how far this sensor's offset-corrected position moved since the
                // previous frame; below thresh the sensor is marked reliable and counts toward the
                // maximum.
                this.sensors[s].speed = Vector3.Distance(oldPos, this.sensors[s].UniPosition);
                if (this.sensors[s].speed < thresh)
                {
                    this.sensors[s].reliable = true;
                    if (this.sensors[s].speed > maxSensorSpeed)
                        maxSensorSpeed = this.sensors[s].speed;
                }
            }
            
            //2. calculate MCU adjustment -> average unreliable mcu's with the reliable ones
            for (int s = 0; s < hub.Size; s++)
            {
                // Only sensors slower than 80% of the fastest reliable one contribute; if every
                // sensor is still, maxSensorSpeed is 0 and none pass, leaving only the prediction.
                // Each contributor adds the root position it implies, its position minus its
                // rotated offset. Example: root at origin with zero velocity and one contributor
                // implying (1,0,0) gives (0+1)/2 = (0.5,0,0).
                if (this.sensors[s].reliable && this.sensors[s].speed < maxSensorSpeed * 0.8f)
                {
                    Vector3 roote = root.TransformPoint(this.sensors[s].positionOffset) - root.position;
                    targetPos += this.sensors[s].UniPosition - roote;
                    avgCount++;
                }
            }

            //3. Set position
            targetPos /= (float)avgCount;
            this.velocity = targetPos - root.position;
            root.position = targetPos;

            // Snaps back to the origin once the pose drifts more than 3 units away.
            if (root.position.magnitude > 3)
            {
                root.position = Vector3.zero;
            }

            //4. align sensors
            for(int s =0; s < this.sensors.Length;s++)
            {
                // Re-derives each sensor's expected position from the new root pose and stores the
                // gap to its measured position, so next frame's UniPosition equals this expected
                // position plus whatever the sensor moved.
                this.sensors[s].UniPosition = root.TransformPoint(this.sensors[s].positionOffset);
                this.sensors[s].worldOffset = this.sensors[s].MCUposition - this.sensors[s].UniPosition;
            }


        }

        private void OnGUI()
        {
            // Drawn only when gui is on and LastFrame has sensors.
            if (!gui || LastFrame.Size == 0) return;
            
            if (ip != "")
            {
                // Red marks a broadcast address, green any other.
                if (SmartsuitReceiver.IsBroadCast(ip))
                {
                    GUI.color = Color.red;
                }
                else
                {
                    GUI.color = Color.green;
                }
                GUILayout.Label(ip);
                GUI.color = Color.white;
            }

            for (int i = 0; i < LastFrame.sensors.Length; ++i)
            {
                string id = LastFrame.sensors[i].addr.ToString();
                // BitConverter formats the byte as two hex digits, so "25" matches command byte
                // 0x25, whose rows are drawn red.
                string cmd = System.BitConverter.ToString(new byte[] { LastFrame.sensors[i].command });
                if (cmd == "25")
                {
                    GUI.color = Color.red;
                }
                else
                {
                    GUI.color = Color.white;
                }
                GUILayout.Label(id + ": " + cmd + " NED:" + LastFrame.sensors[i].quaternion + " ==> Unity:" + LastFrame.sensors[i].UnityQuaternion);
            }
        }

        /// <summary>
        /// Accepts only frames whose playback flag matches this component's isPlayback setting.
        /// </summary>
        internal override bool AcceptFrame(ref Frame hub)
        {
            //check if playback required
            return isPlayback == hub.state.isPlayback;
        }

        /// <summary>
        /// Accepts any suit name.
        /// </summary>
        internal override bool CanSelectSmartsuit(string suitname)
        {
            return true;
        }
    }
}
