// Stands in for the suit: streams sensor frames over UDP and answers the studio's commands.
// Usage: SuitSimulator [host=127.0.0.1] [port=14041] [name=SIM] [commandPort=4000] [replyPort=5000] [magnetic=0]
// (magnetic: how many sensors, from the hips on, report magnetic interference)
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

static class SuitSimulator
{
    // Sensor addresses in the studio's bone order (hips, legs, spine, neck, head, arms).
    static readonly byte[] Addresses = { 160, 1, 129, 2, 130, 3, 131, 161, 162, 163, 64, 33, 97, 34, 98, 35, 99, 36, 100 };
    // Each sensor's rotation in the T-pose, in the studio's space, as Euler angles (degrees).
    static readonly float[][] TPose = {
        E(0, 0, 180), E(0, 90, 0), E(0, -90, 0), E(0, 90, 0), E(0, -90, 0), E(90, 180, 0), E(90, 180, 0),
        E(0, 0, 180), E(0, 0, 180), E(0, 0, 180), E(0, 0, 180), E(0, 0, -90), E(0, 0, 90),
        E(90, 0, -90), E(90, 0, 90), E(90, 0, -90), E(90, 0, 90), E(90, 0, -90), E(90, 0, 90) };
    const int TurningSensor = 13;          // the left upper arm turns ...
    const float DegreesPerSecond = 90f;    // ... steadily about the forward axis

    static string host, name;
    static int port, magnetic;
    static bool unicast, hasProfile = true, profileToggle, bodyModel = true, fused = true;
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static long turnStart;
    static byte[] body = BodyDefaults(), geo = new byte[20], position = Floats(1, 0, 0, 0, 0, 0, 0);

    static void Main(string[] args)
    {
        host = args.Length > 0 ? args[0] : "127.0.0.1";
        port = args.Length > 1 ? int.Parse(args[1]) : 14041;
        name = (args.Length > 2 ? args[2] : "SIM").PadRight(3).Substring(0, 3);
        int commandPort = args.Length > 3 ? int.Parse(args[3]) : 4000, replyPort = args.Length > 4 ? int.Parse(args[4]) : 5000;
        magnetic = args.Length > 5 ? int.Parse(args[5]) : 0;

        var commands = new UdpClient(new IPEndPoint(IPAddress.Any, commandPort));
        new Thread(() => Answer(commands, replyPort)) { IsBackground = true }.Start();
        Console.WriteLine("Suit " + name + " streaming to " + host + ":" + port + ", commands on " + commandPort + ", replies to " + replyPort);

        var stream = new UdpClient();
        for (long frame = 1; ; frame++)
        {
            var packet = Frame();
            // A host this machine has no route to loses the frame, as on a network; the suit streams on.
            lock (clock) try { stream.Send(packet, packet.Length, host, port); } catch (SocketException) { }
            long wait = frame * 10 - clock.ElapsedMilliseconds;   // 100 frames a second
            if (wait > 0) Thread.Sleep((int)wait);
        }
    }

    // 3 name characters, a flag byte, then 60 bytes a sensor: addr, connected, behaviour, command,
    // acceleration, quaternion (w, x, y, z, in NED), gyro, magnetometer (position when fused), microseconds.
    static byte[] Frame()
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write(Encoding.ASCII.GetBytes(name));
        w.Write((byte)((unicast ? 0x80 : 0) | (hasProfile ? 0x40 : 0) | (profileToggle ? 0x20 : 0) | (bodyModel ? 0x10 : 0) | (fused ? 0x08 : 0)));
        uint micros = (uint)(clock.Elapsed.Ticks / 10);
        float angle;
        lock (clock) angle = (float)(clock.ElapsedTicks - turnStart) / Stopwatch.Frequency * DegreesPerSecond % 360f;
        for (int i = 0; i < Addresses.Length; i++)
        {
            var q = TPose[i];
            if (i == TurningSensor) q = Mul(Axis(angle, 0, 0, 1), q);
            q = Mul(q, new float[] { 0, 0, -1, 0 });                    // undo the studio's 180 degree roll
            w.Write(new byte[] { Addresses[i], 1, 0, (byte)(i < magnetic ? 0x80 : 0) });   // command bit 7: magnetic interference
            w.Write(0f); w.Write(0f); w.Write(-1f);                      // gravity
            w.Write(q[3]); w.Write(q[0]); w.Write(-q[2]); w.Write(q[1]); // Unity space to NED
            w.Write(0f); w.Write(0f); w.Write(i == TurningSensor ? DegreesPerSecond * (float)Math.PI / 180f : 0f);
            w.Write(0f); w.Write(0f); w.Write(i == 0 ? -1f : 0f);        // hips 1 m up
            w.Write(micros);
        }
        return ms.ToArray();
    }

    static void Answer(UdpClient commands, int replyPort)
    {
        var replies = new UdpClient();
        while (true)
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            byte[] data;
            try { data = commands.Receive(ref from); } catch (SocketException) { continue; }
            if (data.Length < 4) continue;
            byte cmd = data[0];
            byte[] reply = Reply(cmd, data);
            Console.WriteLine("command 0x" + cmd.ToString("X2") + " from " + from.Address + (reply == null ? "" : ", answered")
                + (cmd == 0x58 ? ", body dimensions of " + BodyText(body) : ""));
            if (reply != null)
                replies.Send(reply, reply.Length, new IPEndPoint(from.Address, replyPort));
        }
    }

    // The answer to a command: its header (the command 4 times) and what the studio reads after it.
    static byte[] Reply(byte cmd, byte[] data)
    {
        var payload = new List<byte> { cmd, cmd, cmd, cmd };
        switch (cmd)
        {
            case 0x63: // hub info: unique id, firmware, bootloader, USB/WiFi/BT API, serial, geo
                payload.AddRange(Uints(0x5157, 0x1D00, 0xBEEF, 0x0001, 0x010203, 0x010000, 0x010000, 0x020100, 0x010000));
                payload.AddRange(Encoding.ASCII.GetBytes("SIM000000001"));
                payload.AddRange(geo);
                break;
            case 0x43: // sensor info, 60 bytes a sensor
                foreach (var addr in Addresses)
                {
                    payload.AddRange(new byte[] { addr, 0, 0, 0 });
                    payload.AddRange(Uints(0x5345, 0x010203, 0, 0x0100, 1, 0, 1, addr, 0, 0, 0, 0, 0, 0));
                }
                break;
            case 0x67: payload.AddRange(position); break;   // position and rotation
            case 0x59: payload.AddRange(body); break;       // body dimensions and profile name
            case 0x75: payload.AddRange(geo); break;
            case 0x58: body = Tail(data, 96); hasProfile = true; profileToggle = !profileToggle; return null;
            case 0x73: geo = Tail(data, 20); return null;
            case 0x64: position = Tail(data, 28); break;
            case 0xAE: host = new IPAddress(Tail(data, 4)).ToString(); return null;      // called by a studio
            case 0x56: unicast = true; host = new IPAddress(Tail(data, 4)).ToString(); break;
            case 0x57: unicast = false; break;
            case 0x45: fused = true; break;
            case 0x46: fused = false; break;
            case 0x65: bodyModel = true; break;
            case 0x66: bodyModel = false; break;
            case 0x40: case 0x68: lock (clock) turnStart = clock.ElapsedTicks; break;  // restart
        }
        return payload.ToArray();
    }

    // A body as the studio sets it: the profile name, then the 16 lengths in metres.
    static string BodyText(byte[] b)
    {
        var text = Encoding.ASCII.GetString(b, 64, 29).TrimEnd('\0') + ":";
        for (int i = 0; i < 16; i++) text += " " + BitConverter.ToSingle(b, i * 4).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
        return text;
    }

    static byte[] Tail(byte[] data, int length)
    {
        var tail = new byte[length];
        Array.Copy(data, 4, tail, 0, Math.Min(length, data.Length - 4));
        return tail;
    }

    static byte[] BodyDefaults()
    {
        var b = new List<byte>(Floats(0.21f, 0.09f, 0.26f, 0.2f, 0.29f, 0.26f, 0.19f, 0.27f, 0.1f, 0.18f, 0.45f, 0.43f, 0.31f, 0.09f, 0.08f, 0.08f));
        var profile = new byte[32];
        Encoding.ASCII.GetBytes("Default").CopyTo(profile, 0);
        profile[29] = profile[30] = profile[31] = 0x80;
        b.AddRange(profile);
        return b.ToArray();
    }

    static byte[] Floats(params float[] values)
    {
        var b = new List<byte>();
        foreach (var v in values) b.AddRange(BitConverter.GetBytes(v));
        return b.ToArray();
    }

    static byte[] Uints(params uint[] values)
    {
        var b = new List<byte>();
        foreach (var v in values) b.AddRange(BitConverter.GetBytes(v));
        return b.ToArray();
    }

    // Quaternions as x, y, z, w, with Unity's conventions (Euler applies z, then x, then y).
    static float[] E(float x, float y, float z)
    {
        return Mul(Axis(y, 0, 1, 0), Mul(Axis(x, 1, 0, 0), Axis(z, 0, 0, 1)));
    }

    static float[] Axis(float degrees, float x, float y, float z)
    {
        double h = degrees * Math.PI / 360, s = Math.Sin(h);
        return new float[] { (float)(x * s), (float)(y * s), (float)(z * s), (float)Math.Cos(h) };
    }

    static float[] Mul(float[] a, float[] b)
    {
        return new float[] {
            a[3] * b[0] + a[0] * b[3] + a[1] * b[2] - a[2] * b[1],
            a[3] * b[1] + a[1] * b[3] + a[2] * b[0] - a[0] * b[2],
            a[3] * b[2] + a[2] * b[3] + a[0] * b[1] - a[1] * b[0],
            a[3] * b[3] - a[0] * b[0] - a[1] * b[1] - a[2] * b[2] };
    }
}
