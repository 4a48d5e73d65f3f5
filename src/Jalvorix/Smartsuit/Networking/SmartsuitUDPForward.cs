using System.Net.Sockets;
using System.Net;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Studio;
using UnityEngine;
using System.Text;
using System;
using System.Linq.Expressions;
using System.Resources;

namespace Jalvorix.Smartsuit.Networking
{
    public class SmartsuitUDPForward : StudioBehavior
    {
        UdpClient client;
        public bool forward;
        public int port = 14043;
        public string ip = "127.0.0.1";

        Notification notif = null;

        protected void Start()
        {
            base.Start();
            client = new UdpClient();
            // Stored settings replace the inspector defaults of 14043 and 127.0.0.1.
            port = this.GetSetting<int>(SolutionSettingsManager.Setting.studio_forward_port);
            ip = this.GetSetting<string>(SolutionSettingsManager.Setting.studio_forward_ip);
            forward = this.GetSetting<int>(SolutionSettingsManager.Setting.studio_forward) == 1;
            // The event is static, so the handler must be removed in OnDestroy or it keeps being
            // called for this component.
            SmartsuitStudioActor.OnAfterFiltersStatic += SmartsuitStudioActor_OnAfterFiltersStatic;
        }

        protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
        {

            switch (setting)
            {
                case SolutionSettingsManager.Setting.studio_forward_ip:
                    ip = value.ToString();
                    break;

                case SolutionSettingsManager.Setting.studio_forward_port:
                    // The value must be a boxed int; any other boxed type throws an
                    // InvalidCastException here.
                    port = (int)value;
                    break;

                case SolutionSettingsManager.Setting.studio_forward:
                    forward = (int)value == 1;
                    break;
            }

        }

        protected void OnDestroy()
        {
            base.OnDestroy();
            // The handler is removed before the client is closed, so no later event sends on the
            // closed socket.
            SmartsuitStudioActor.OnAfterFiltersStatic -= SmartsuitStudioActor_OnAfterFiltersStatic;
            client.Close();
            client = null;
        }

        private void SmartsuitStudioActor_OnAfterFiltersStatic(SmartsuitStudioActor actor)
        {
            if (forward)
            {
                // The range check is inclusive: with a range of 14040 to 14050 and port 14043,
                // sending to the local host is refused.
                if (SmartsuitReceiver.I.portRangeStart <= port && SmartsuitReceiver.I.portRangeEnd >= port)
                {
                    if (ip == "127.0.0.1" || ip == "localhost")
                    {
                        // Only one alert is kept at a time; a new one is created only when none is
                        // held.
                        if (!notif)
                        {
                            notif = ShowNotification(new NotificationOptions("Can't forward to localhost when the forward and streaming port are the same.", false, null, NotificationType.ALERT, false));
                        }
                        return;
                    }
                }

                // Once the conflict is gone, a still-open alert is dismissed before sending
                // resumes.
                if (notif && !notif.Closing)
                {
                    notif.Cancel(true);
                }

                Frame frame = Actor2HubFrame.FromActor(actor, false);
                byte[] bytes = PackFrame(frame);

                // The target may be a numeric address or a host name, which is resolved on send.
                client.Send(bytes, bytes.Length, ip, port);

            }
        }

        /// <summary>
        /// Copies a float to a byte buffer.
        /// Returns the number of bytes copied to said buffer
        /// </summary>
        /// <param name="data"></param>
        /// <param name="val"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public int BlockCopyFloat(ref byte[] data, float val, int offset)
        {

            // BitConverter emits the bytes in the machine's native byte order, so the packet's
            // float layout follows the host's endianness.
            byte[] floatBytes = BitConverter.GetBytes(val);
            Buffer.BlockCopy(floatBytes, 0, data, offset, floatBytes.Length);

            return floatBytes.Length;
        }

        internal byte[] PackFrame(Frame frame)
        {

            // The layout is 4 header bytes, then one 60-byte block per sensor: 4 single bytes plus
            // 14 four-byte floats (3 acceleration, 4 quaternion, 3 gyro, 3 magnetometer, 1
            // timestamp). For example, 19 sensors give 4 + 19 × 60 = 1144 bytes.
            byte[] data = new byte[4 + 60 * frame.sensors.Length];
            int offset = 4;

            string prefix = ASCIIEncoding.ASCII.GetString(data, 0, offset - 1);

            // The name's ASCII bytes are written from index 0; a shorter name leaves the rest of
            // the header zero.
            byte[] nameBytes = ASCIIEncoding.ASCII.GetBytes(frame.name);
            Buffer.BlockCopy(nameBytes, 0, data, 0, nameBytes.Length);

            for (int i = 0; i < frame.sensors.Length; i++)
            {
                // The offset is recomputed from the index on each pass, so every block starts
                // exactly at 4 + i × 60 whatever the previous pass added.
                offset = 4 + i * 60;
                MCU sensor = frame.sensors[i];
                data[offset] = sensor.addr;
                offset += 1;
                data[offset] = sensor.isAnotherSensorConnected;
                offset += 1;
                data[offset] = sensor.behavior;
                offset += 1;
                data[offset] = sensor.command;
                offset += 1;

                offset += BlockCopyFloat(ref data, sensor.acceleration.x, offset);
                offset += BlockCopyFloat(ref data, sensor.acceleration.y, offset);
                offset += BlockCopyFloat(ref data, sensor.acceleration.z, offset);

                offset += BlockCopyFloat(ref data, sensor.quaternion.w, offset);
                offset += BlockCopyFloat(ref data, sensor.quaternion.x, offset);
                offset += BlockCopyFloat(ref data, sensor.quaternion.y, offset);
                offset += BlockCopyFloat(ref data, sensor.quaternion.z, offset);


                offset += BlockCopyFloat(ref data, sensor.gyro.x, offset);
                offset += BlockCopyFloat(ref data, sensor.gyro.y, offset);
                offset += BlockCopyFloat(ref data, sensor.gyro.z, offset);


                offset += BlockCopyFloat(ref data, sensor.magnetometer.x, offset);
                offset += BlockCopyFloat(ref data, sensor.magnetometer.y, offset);
                offset += BlockCopyFloat(ref data, sensor.magnetometer.z, offset);


                // The timestamp is stored as a float, and integers above 16,777,216 can no longer
                // be held exactly in one.
                offset += BlockCopyFloat(ref data, (float)sensor.microseconds, offset);





            }



            return data;
        }
    }
}
