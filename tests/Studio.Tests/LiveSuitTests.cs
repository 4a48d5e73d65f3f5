using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Commands;
using Jalvorix.Smartsuit.Networking;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    public class LiveSuitTests
    {
        // The suit stand-in, streaming as name (SIM) to the port (of host) and answering commands on suitPort.
        internal static Process Simulator(int port, int suitPort, int replyPort, string magnetic = "0", string host = "127.0.0.1", string name = "SIM")
        {
            var suit = Process.Start(new ProcessStartInfo("dotnet", string.Join(" ", Path.Combine(AppContext.BaseDirectory, "SuitSimulator.dll"),
                host, port, name, suitPort, replyPort, magnetic)) { RedirectStandardOutput = true });
            // Its log is drained, so a full pipe never stops it answering commands.
            suit.BeginOutputReadLine();
            return suit;
        }

        internal static int FreePort()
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

        // A blank humanoid rig: bones named after HumanBodyBones under an Animator.
        internal static GameObject Rig()
        {
            var root = new GameObject("Actor");
            root.AddComponent<Animator>();
            string[][] chains = {
                new[] { "Hips", "Spine", "Chest", "Neck", "Head" },
                new[] { "Chest", "LeftShoulder", "LeftUpperArm", "LeftLowerArm", "LeftHand" },
                new[] { "Chest", "RightShoulder", "RightUpperArm", "RightLowerArm", "RightHand" },
                new[] { "Hips", "LeftUpperLeg", "LeftLowerLeg", "LeftFoot", "LeftToes" },
                new[] { "Hips", "RightUpperLeg", "RightLowerLeg", "RightFoot", "RightToes" } };
            Transform hips = new GameObject("Hips").transform;
            hips.SetParent(root.transform);
            hips.localPosition = new Vector3(0, 1, 0);
            foreach (var chain in chains)
            {
                Transform parent = root.GetComponentsInChildren<Transform>().First(t => t.name == chain[0]);
                foreach (var bone in chain.Skip(1))
                {
                    var t = new GameObject(bone).transform;
                    t.SetParent(parent);
                    t.localPosition = new Vector3(bone.StartsWith("Left") ? -0.1f : bone.StartsWith("Right") ? 0.1f : 0, 0.1f, 0);
                    parent = t;
                }
            }
            return root;
        }

        // A receiver listening on port and a command sender to the suit's ports, on one "Studio" object.
        internal static CommandSender SuitLink(int port, int suitPort, int replyPort)
        {
            var studio = new GameObject("Studio");
            studio.AddComponent<SmartsuitReceiver>().RestartListening(port, port);
            var sender = studio.AddComponent<CommandSender>();
            sender.smartsuitPort = suitPort;
            sender.commandPort = replyPort;
            return sender;
        }
    }
}
