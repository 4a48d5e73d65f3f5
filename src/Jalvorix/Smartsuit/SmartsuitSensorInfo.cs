using System;
using System.Text;

namespace Jalvorix.Smartsuit
{
    [Serializable]
    public struct SmartsuitSensorInfo
    {
        /// <summary>
        /// Sensor position and type.
        /// 
        /// 0x1= head
        /// 0x2 = left wrist
        /// 0x3 = coming soon
        /// 0x4 = leg ( there are left and right leg sensors, the quaternions will give the position)
        /// 0x5 = coming soon
        /// 0x6 = chest
        /// </summary>
        internal byte first_buffer1;
        internal byte first_buffer2;
        internal byte first_buffer3;
        internal byte first_buffer4;
        /// <summary>
        /// Boot magic word
        /// </summary>
        public uint signature;
        /// <summary>
        /// Firmware version.
        /// </summary>
        public uint version;
        /// <summary>
        /// Boot status.
        /// </summary>
        internal uint boot_status;
        /// <summary>
        /// Boot loader version.
        /// </summary>
        internal uint boot_version;
        internal uint is_Calibrated;
        internal uint epoch;
        /// <summary>
        /// Calibration version
        /// </summary>
        public uint calibrationID;
        public uint[] id_unique;
        public uint[] reserved;

        public string SerialNumber
        {
            get
            {
                if (id_unique != null && id_unique.Length == 4)
                {
                    var builder = new StringBuilder(id_unique[0].ToString("X"));
                    builder.Append("-");
                    builder.Append(id_unique[1].ToString("X"));
                    builder.Append("-");
                    builder.Append(id_unique[2].ToString("X"));
                    builder.Append("-");
                    builder.Append(id_unique[3].ToString("X"));
                    return builder.ToString();
                }
                return "..-..-..-..";
            }
        }
        public string Firmware
        {
            get
            {
                // Zero is treated as unread or invalid.
                if (version == 0) return "error";
                // The low byte is shown as a character suffix and the top three bytes as dotted
                // numbers. Example: 0x01020361 gives "1.2.3-a".
                char b = ((char)(version & 255));
                uint a = ((version >> 24) & 255);
                uint major = ((version >> 16) & 255);
                uint minor = ((version >> 8) & 255);
                return a + "." + major + "." + minor + "-" + b;
            }
        }
    }
}
