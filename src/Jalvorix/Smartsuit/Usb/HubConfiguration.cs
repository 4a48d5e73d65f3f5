/*
 * Wraps a native USB hub library through P/Invoke. Each public static method builds StringBuilder
 * arguments from managed strings and passes a default-initialised struct by ref for the native
 * call to fill. It then returns the filled struct, a status code or nothing. The nested structs
 * mirror native memory layouts through fixed-size MarshalAs arrays and strings, and a few add
 * helpers that turn raw fields into display text. The USB function classes call these blocking
 * methods from worker threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

namespace Jalvorix.Smartsuit.Usb
{
    public class HubConfiguration
    {
        /// <summary>
        /// Every import below binds to this one native library name, which the platform loader
        /// resolves at runtime.
        /// </summary>
        private const string libName = "telridex_usb_interface";

        /// <summary>
        /// Takes the network settings as strings and numbers. The enum values arrive already cast
        /// to their underlying uint, so the order of members in DhcpMode, SecurityType and RsiBand
        /// fixes the numbers sent.
        /// </summary>
        [DllImport(libName, CallingConvention = CallingConvention.Cdecl)]
        static extern int writeNetworkConfiguration(
            StringBuilder comname,
            StringBuilder ssid,
            StringBuilder psk,
            StringBuilder suitname,
            uint channel_no,
            StringBuilder server_ip,
            StringBuilder device_ip,
            StringBuilder gateway,
            uint port,
            uint dhcp_mode,
            uint security_type,
            uint rsi_band);

        /// <summary>
        /// Fills lprData for the given port. GetConfiguration ignores the int result and leaves
        /// callers to read the struct's error field.
        /// </summary>
        [DllImport(libName, CallingConvention = CallingConvention.Cdecl)]
        static extern int readNetworkConfiguration(
            StringBuilder comname,
            ref LPRData lprData
        );

        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void GetSuitComs(
            ref ComData comStruct
        );

        /// <summary>
        /// The void return gives nothing back, so the outcome is reported only through the status
        /// struct.
        /// </summary>
        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void UpgradeHub(
            StringBuilder comname,
            StringBuilder filepath,
            ref UpgradeStatus status
        );

        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void UpgradeSensors(
            StringBuilder comname,
            StringBuilder filepath,
            ref UpgradeStatus status
        );

        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void GetUUID(
            StringBuilder comname,
            ref UUIDData uuidStruct
        );

        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int writeHUBSerialNumber(
            StringBuilder comname,
            StringBuilder key,
            StringBuilder serial_num
        );

        /// <summary>
        /// ScanNetworks always passes 0 for channel.
        /// </summary>
        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int scanAvailableNetworks(
            StringBuilder comname,
            byte wifi_band,
            byte channel,
            ref WiFi_scan_t scan
        );

        /// <summary>
        /// Filled by GetUUID. Structs marshal sequentially in declaration order, so the field order
        /// and the 13-byte array must match the native layout.
        /// </summary>
        public struct UUIDData
        {
            public UInt32 error;
            public uint firmware;
            public uint bootloader;
            public uint h1;
            public uint h2;
            public uint h3;
            public uint h4;
            public uint usb_api_version;
            public uint wifi_api_version;
            public uint bt_api_version;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public byte[] hub_serial_number;

            /// <summary>
            /// Maps each byte to the char with the same code, then cuts the text to 12 chars, which
            /// drops the 13th byte. That length matches the 12-char rule in WriteSerialNumber. On a
            /// struct that native code has not filled, the array is null and foreach throws.
            /// </summary>
            public string GetHubSerialNumberStr()
            {
                StringBuilder builder = new StringBuilder();
                foreach (var b in hub_serial_number)
                {
                    builder.Append(Convert.ToChar(b));
                }
                builder.Length = 12;
                return builder.ToString();
            }

            public string GetSerialHex()
            {
                // Each part is uppercase hex without leading zeros and is not padded to a fixed
                // width. For example, h1=10, h2=255, h3=0 and h4=4096 give "A-FF-0-1000".
                return h1.ToString("X") + "-" + h2.ToString("X") + "-" + h3.ToString("X") + "-" + h4.ToString("X");
            }
        }

        /// <summary>
        /// Holds up to ten port names as separate fixed 100-char inline strings, matching the
        /// native struct that GetSuitComs fills.
        /// </summary>
        public struct ComData
        {
            public int comsCount;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
            public string suit1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
            public string suit2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
            public string suit3;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
            public string suit4;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
            public string suit5;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
            public string suit6;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
            public string suit7;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
            public string suit8;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
            public string suit9;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
            public string suit10;

            /// <summary>
            /// Yields the first comsCount names in slot order. Example: comsCount 3 yields suit1,
            /// suit2 and suit3. A count of zero or less yields nothing, and a count above 10 stops
            /// at suit10 because higher indices fall into the empty default case.
            /// </summary>
            public IEnumerable<string> ComSuits()
            {
                for (int i = 0; i < comsCount; i++)
                {
                    switch (i)
                    {
                        case 0: yield return suit1; break;
                        case 1: yield return suit2; break;
                        case 2: yield return suit3; break;
                        case 3: yield return suit4; break;
                        case 4: yield return suit5; break;
                        case 5: yield return suit6; break;
                        case 6: yield return suit7; break;
                        case 7: yield return suit8; break;
                        case 8: yield return suit9; break;
                        case 9: yield return suit10; break;
                        default: break;
                    }
                }
            }
        }

        [Serializable]
        public struct USB_scan_info_t : IValuable
        {
            public byte rf_channel;
            public byte security_mode;
            public byte rssi_val;
            public byte network_type;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 34)]
            public string ssid;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
            public string bssid;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] reserved;

            /// <summary>
            /// Labels the SSID by band using the channel: channels above 11 count as 5 GHz, and 11
            /// and below as 2.4 GHz. An existing suffix is not added twice, so "Lab" on channel 36
            /// becomes "Lab_5G", while "Lab_2.4G" on channel 6 stays as it is. A null SSID gives
            /// null, and the "Choose network ..." entry passes through unchanged.
            /// </summary>
            public string AsValue()
            {
                if (ssid == null) return null;
                if (ssid == "Choose network ...") return ssid;
                if (rf_channel > 11)
                    return ssid.EndsWith("_5G") ? ssid : ssid + "_5G";
                else
                    return ssid.EndsWith("_2.4G") ? ssid : ssid + "_2.4G";
            }
        }

        [Serializable]
        public struct WiFi_scan_t
        {
            /// <summary>
            /// After marshalling, scan_info always has 11 slots whatever this count says.
            /// </summary>
            public byte _num_networks_found;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
            public USB_scan_info_t[] scan_info;
        }

        public enum DhcpMode
        {
            MANUAL,
            AUTOMATIC
        }

        public enum RsiBand
        {
            RSI_BAND_2_4GHZ,
            RSI_BAND_5GHZ,
            RSI_DUAL_BAND
        }

        public enum SecurityType
        {
            RSI_OPEN = 0,      /**< Open Network */
            RSI_WPA,           /**< WPA security */
            RSI_WPA2,          /**< WPA2 security*/
            RSI_WEP,           /**< WEP security */
            RSI_WPA_EAP,       /**< WPA enterprise security */
            RSI_WPA2_EAP,      /**< WPA2 enterprise security */
            RSI_WPA_WPA2_MIXED,/**<  Mixed Mode Security */
            RSI_WPA_PMK,       /**< WPA Security with PMK */
            RSI_WPA2_PMK,      /**< WPA2 Security with PMK */
            RSI_WPS_PIN,       /**< WPS Pin method */
            RSI_USE_GENERATED_WPSPIN, /**< WPS Generated pin method */
            RSI_WPS_PUSH_BUTTON       /**< WPS push button method */
        };

        /// <summary>
        /// Filled by readNetworkConfiguration. HubInterface copies error into errorCode, where a
        /// non-zero value together with a selected port makes hubFirmMissing true.
        /// </summary>
        public struct LPRData
        {
            public uint error;
            public uint _HUB_UNITY_ADDR;
            public uint _DHCP_MODE;
            public uint _CHANNEL_NO;
            public uint _SECURITY_TYPE;
            public uint _SERVER_IP;
            public uint _SERVER_PORT;
            public uint _DEVICE_IP;
            public uint _GATEWAY;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string _SSID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string _PSK;
            public uint _RSI_BAND;
        }

        public struct UpgradeStatus
        {
            public uint error;
            public uint successes;
            public uint failures;
        }

        public static string ParseAddress(UInt32 value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            return new StringBuilder().Append(bytes[0]).Append(".").Append(bytes[1]).Append(".").Append(bytes[2]).Append(".").Append(bytes[3]).ToString();
        }

        public static string ParseName(UInt32 value)
        {
            // Decodes the four bytes, in machine order, with the platform default encoding. Zero
            // bytes become '\0' chars in the result rather than ending it.
            byte[] bytes = BitConverter.GetBytes(value);
            return Encoding.Default.GetString(bytes);
        }

        public static uint GetFirmwareVersion(string path)
        {
            // A missing file returns 0. Otherwise the whole file is read and the 32-bit value at
            // byte offset 8 (bytes 8 to 11) is taken in machine order, so a file shorter than 12
            // bytes makes BitConverter throw.
            if (File.Exists(path))
            {
                return BitConverter.ToUInt32(File.ReadAllBytes(path), 8);
            }

            return 0;
        }

        public static int WriteSerialNumber(string comname, string key, string serial_num)
        {
            // Any serial that is not exactly 12 chars is rejected with -1 before the native call.
            // A null serial_num throws here instead.
            if (serial_num.Length != 12)
            {
                return -1;
            }
            int result = writeHUBSerialNumber(
                new StringBuilder(comname),
                new StringBuilder(key),
                new StringBuilder(serial_num));
            return result;
        }

        public static void SetConfiguration(QueryWriteNetwork query)
        {
            // The native return code is only logged, not returned, so callers get no result from
            // this method.
            var result = writeNetworkConfiguration(
                new StringBuilder(query.comname.Value),
                new StringBuilder(query.ssid.Value),
                new StringBuilder(query.psk.Value),
                new StringBuilder(query.suitname.Value),
                query.channel.Value,
                new StringBuilder(query.serverIp.Value),
                new StringBuilder(query.deviceIp.Value),
                new StringBuilder(query.gateway.Value),
                query.port.Value,
                (uint)query.dhcpMode.Value,
                (uint)query.securityType.Value,
                (uint)query.rsiBand.Value
                );

            Debug.Log("SetConfiguration responds : " + result);
        }

        public static LPRData GetConfiguration(string comName)
        {
            // The struct starts with zeroed numbers and null strings, so a native call that leaves
            // it untouched yields error 0 and no settings.
            LPRData lprData = new LPRData();

            readNetworkConfiguration(
                new StringBuilder(comName),
                ref lprData);

            return lprData;
        }

        public static ComData GetSuits()
        {
            // comsCount starts at 0, so an unfilled struct yields no ports from ComSuits.
            ComData comStruct = new ComData();
            GetSuitComs(ref comStruct);
            return comStruct;
        }

        public static UUIDData GetSuitUUID(string comname)
        {
            // hub_serial_number stays null unless the native call fills it, which
            // GetHubSerialNumberStr depends on.
            UUIDData uuidStruct = new UUIDData();
            GetUUID(new StringBuilder(comname), ref uuidStruct);
            return uuidStruct;
        }

        public static UpgradeStatus PerformHubUpgrade(string comname, string filepath)
        {
            // Blocks until the native upgrade returns, then hands back whatever it wrote into
            // status.
            UpgradeStatus status = new UpgradeStatus();
            UpgradeHub(new StringBuilder(comname), new StringBuilder(filepath), ref status);
            return status;
        }
        /// <summary>
        /// Same steps as PerformHubUpgrade, but for the sensors, and visible only inside this
        /// assembly.
        /// </summary>
        internal static UpgradeStatus PerformSensorUpgrade(string comname, string filepath)
        {
            UpgradeStatus status = new UpgradeStatus();
            UpgradeSensors(new StringBuilder(comname), new StringBuilder(filepath), ref status);
            return status;
        }

        public static WiFi_scan_t ScanNetworks(string comname, byte wifi_band)
        {
            WiFi_scan_t scan = new WiFi_scan_t();
            // The channel argument is always 0, so only the band varies between scans.
            scanAvailableNetworks(new StringBuilder(comname), wifi_band, 0, ref scan);
            return scan;
        }
    }
}
