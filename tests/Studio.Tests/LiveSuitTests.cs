using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace Studio.Tests
{
    // The suit stand-in and what the tests that stream from it share.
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
    }
}
