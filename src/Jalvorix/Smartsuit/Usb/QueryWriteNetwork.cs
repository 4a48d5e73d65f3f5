using System;

namespace Jalvorix.Smartsuit.Usb
{
    /// <summary>
    /// The hub's network configuration. Each field can point at the variable asset a panel edits
    /// (the port name, the hub ID...), so what the panels set is what gets written. dhcpMode,
    /// securityType and rsiBand hold HubConfiguration's DhcpMode, SecurityType and RsiBand.
    /// </summary>
    [Serializable]
    public class QueryWriteNetwork
    {
        public StringReference comname = new StringReference();
        public StringReference ssid = new StringReference();
        public StringReference psk = new StringReference();
        public StringReference suitname = new StringReference();
        public UIntReference channel = new UIntReference();
        public StringReference serverIp = new StringReference();
        public StringReference deviceIp = new StringReference();
        public StringReference gateway = new StringReference();
        public UIntReference port = new UIntReference();
        public IntReference dhcpMode = new IntReference();
        public IntReference securityType = new IntReference();
        public IntReference rsiBand = new IntReference();

        /// <summary>
        /// Forgets the hub, its port included.
        /// </summary>
        public void Reset()
        {
            comname.Value = string.Empty;
            ssid.Value = string.Empty;
            psk.Value = string.Empty;
            suitname.Value = string.Empty;
            channel.Value = 0;
            serverIp.Value = string.Empty;
            deviceIp.Value = string.Empty;
            gateway.Value = string.Empty;
            port.Value = 0;
            dhcpMode.Value = 0;
            securityType.Value = 0;
            rsiBand.Value = 0;
        }

        /// <summary>
        /// Takes what the hub reported; the port stays as it is.
        /// </summary>
        public void Copy(HubConfiguration.LPRData data)
        {
            ssid.Value = data._SSID;
            psk.Value = data._PSK;
            suitname.Value = HubConfiguration.ParseName(data._HUB_UNITY_ADDR).TrimEnd('\0');
            channel.Value = data._CHANNEL_NO;
            serverIp.Value = HubConfiguration.ParseAddress(data._SERVER_IP);
            deviceIp.Value = HubConfiguration.ParseAddress(data._DEVICE_IP);
            gateway.Value = HubConfiguration.ParseAddress(data._GATEWAY);
            port.Value = data._SERVER_PORT;
            dhcpMode.Value = (int)data._DHCP_MODE;
            securityType.Value = (int)data._SECURITY_TYPE;
            rsiBand.Value = (int)data._RSI_BAND;
        }
    }
}
