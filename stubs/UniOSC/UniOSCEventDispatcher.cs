// Stands in for UniOSC's UniOSCEventDispatcher: builds one OSC message at its address and sends it by UDP to the host and port set on it.
using System.Net.Sockets;
using OSCsharp.Data;
using UnityEngine;

namespace UniOSC
{
    public class UniOSCEventDispatcher : MonoBehaviour
    {
        public string oscOutAddress = "/";
        public string oscOutIPAddress = "127.0.0.1";
        public int oscOutPort = 8000;

        readonly OscMessage message = new OscMessage("/");
        UdpClient client;

        public void ClearData() { message.ClearData(); }

        public void AppendData(object data) { message.Append(data); }

        public void SendOSCMessage()
        {
            message.Address = oscOutAddress;
            var packet = message.ToByteArray();
            if (client == null) client = new UdpClient();
            client.Send(packet, packet.Length, oscOutIPAddress, oscOutPort);
        }

        void OnDestroy()
        {
            if (client != null) client.Close();
            client = null;
        }
    }
}
