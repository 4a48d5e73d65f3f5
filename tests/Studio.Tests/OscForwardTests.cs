/*
 * Sends two sensor readings through OSCForward to a loopback UDP receiver and compares the first
 * datagram received, byte for byte, with an expected OSC message. That message holds the address,
 * type tags for one string and four floats, then the argument bytes.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UniOSC;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    public class OscForwardTests
    {
        [Fact]
        public void SensorRotationGoesOutAsOneOscMessageWithTheBoardsId()
        {
            using var receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            // A two-second timeout makes a missing packet fail Receive with a socket exception
            // instead of blocking the test.
            receiver.Client.ReceiveTimeout = 2000;
            var forward = new GameObject("osc").AddComponent<OSCForward>();
            forward.oscOutAddress = "/udoo/sensor";
            // Binding to port 0 lets the system pick a free port, and the forwarder is pointed at
            // it.
            forward.oscOutPort = ((IPEndPoint)receiver.Client.LocalEndPoint).Port;

            forward.SendSensorData("99", Quaternion.identity, Vector3.zero);
            forward.SendSensorData("40", new Quaternion(0.5f, -0.25f, 0f, 1f), Vector3.zero);

            var from = new IPEndPoint(IPAddress.Any, 0);
            var packet = receiver.Receive(ref from);
            // OSC pads every string with nulls to a multiple of four bytes, which gives the runs
            // of \0. The four float arguments follow as big-endian four-byte values.
            var expected = Encoding.ASCII.GetBytes("/udoo/sensor\0\0\0\0,sffff\0\0" + "30\0\0")
                .Concat(new[] { 0x3F, 0, 0, 0, 0xBE, 0x80, 0, 0, 0, 0, 0, 0, 0x3F, 0x80, 0, 0 }.Select(b => (byte)b));
            Assert.Equal(expected, packet);
            UnityEngine.Object.Destroy(forward.gameObject);
        }
    }
}
