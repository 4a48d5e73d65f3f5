/*
 * Holds saved WiFi settings: WifiPresets is an asset, creatable from the Unity asset menu, that
 * stores a list of WifiConfiguration entries, each describing network credentials, addressing mode
 * and server endpoint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Usb
{
    [CreateAssetMenu(fileName = "WifiPresets.Asset", menuName = "Studio/Structures/WiFi presets", order = 2)]
    public class WifiPresets : ScriptableObject
    {
        public List<WifiConfiguration> wifiConfigurations = new List<WifiConfiguration>();
    }

    [Serializable]
    public class WifiConfiguration
    {
        public string uuid;
        public string friendlyName;
        public string ssid;
        public string password;
        public int channelNo;
        public HubConfiguration.DhcpMode dhcpMode;
        public HubConfiguration.SecurityType securityType;
        public string serverIp;
        public int serverPort;
        public string gateway;
        public string deviceIp;
        public HubConfiguration.RsiBand rsiBand;

        public WifiConfiguration Clone()
        {
            // Field-by-field copy of every setting except uuid, which stays null in the copy; all
            // fields are strings, ints or enums, so nothing mutable is shared with the original.
            var obj = new WifiConfiguration();
            obj.friendlyName = friendlyName;
            obj.ssid = ssid;
            obj.password = password;
            obj.channelNo = channelNo;
            obj.dhcpMode = dhcpMode;
            obj.securityType = securityType;
            obj.serverIp = serverIp;
            obj.serverPort = serverPort;
            obj.gateway = gateway;
            obj.deviceIp = deviceIp;
            obj.rsiBand = rsiBand;

            return obj;
        }
    }
}
