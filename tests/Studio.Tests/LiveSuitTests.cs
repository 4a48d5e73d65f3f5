using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Networking;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    public partial class LiveSuitTests
    {
        static int FreePort()
        {
            using (var probe = new UdpClient(0)) return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }

        class LocalSuit : ISmartsuit
        {
            public string IpAddress() { return "127.0.0.1"; }
            public float FPS { get { return 100; } }
            public float TTL { get { return 2; } }
            public bool SupportsWiFiAPI { get { return true; } }
            public void Calibrate() { }
        }

        [Fact]
        public void CommandSenderReadsTheSuitsReply()
        {
            var studio = new GameObject("Studio");
            var sender = studio.AddComponent<CommandSender>();
            using (var suit = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                sender.smartsuitPort = ((IPEndPoint)suit.Client.LocalEndPoint).Port;
                sender.commandPort = FreePort();
                suit.Client.ReceiveTimeout = 5000;
                Scene.Frames(1);

                SmartsuitHubInfo ids = default(SmartsuitHubInfo);
                bool answered = false;
                sender.SendRequest(new SuitIdRequest(new LocalSuit(), info => { ids = info; answered = true; }, null));
                Scene.Frames(1);
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] asked = suit.Receive(ref from);
                Assert.Equal(new byte[] { 0x63, 0x63, 0x63, 0x63 }, asked);

                var reply = new byte[72];
                for (int i = 0; i < 4; i++) reply[i] = 0x63;
                BitConverter.GetBytes(0x010203u).CopyTo(reply, 20);   // firmware 1.2.3
                BitConverter.GetBytes(0x020100u).CopyTo(reply, 32);   // WiFi API 2.1.0
                suit.Send(reply, reply.Length, new IPEndPoint(IPAddress.Loopback, sender.commandPort));

                Scene.Until(() => answered);
                Assert.Equal("1.2.3", ids.Firmware);
                Assert.True(ids.WiFiAPI.SupportsNoBodymodel);
                Assert.True(sender.OldSuitRequests.Single().Succeeded());
            }
            UnityEngine.Object.Destroy(studio);
            Scene.Frames(1);
        }

        [Fact]
        public void BroadcastCallsTheSuitsToThisMachine()
        {
            var studio = new GameObject("Studio");
            var sender = studio.AddComponent<CommandSender>();
            using (var suit = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
            {
                sender.smartsuitPort = ((IPEndPoint)suit.Client.LocalEndPoint).Port;
                sender.commandPort = FreePort();
                suit.Client.ReceiveTimeout = 5000;
                Scene.Frames(1);

                sender.CommandSuitsBroadcast();
                Scene.Frames(12);
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] cry;
                do cry = suit.Receive(ref from); while (cry[4] != 127);   // the loopback network's call
                Assert.Equal(new byte[] { 0xAE, 0xAE, 0xAE, 0xAE, 127, 0, 0, 1 }, cry);
            }
            UnityEngine.Object.Destroy(studio);
            Scene.Frames(1);
        }
    }
}
