using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    // A take's keys through CloneExporter, as FBXExporter and BVHExporter drive it, into the FbxLibrary stand-in.
    // The rig is a placeholder humanoid: a root, the hips (1 m up), spine, head and two upper legs. Keys are
    // CloneActor's: the T-pose at 0 ms, then ten frames 10 ms apart from 100 ms, the hips sliding 1 cm along x
    // and the spine bending 3 degrees about x a frame.
    public class ExportTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid());
        readonly List<Transform> ignore = new List<Transform>();
        readonly Dictionary<string, Quaternion> lcr = new Dictionary<string, Quaternion>();
        readonly Dictionary<string, Vector3> lct = new Dictionary<string, Vector3>(), lcs = new Dictionary<string, Vector3>();
        readonly Dictionary<string, bool> isBone = new Dictionary<string, bool>();
        Transform root, hips, spine;

        public ExportTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        Transform Bone(string name, Transform parent, Vector3 position)
        {
            var bone = new GameObject(name).transform;
            bone.SetParent(parent, false);
            bone.localPosition = position;
            return bone;
        }

        // The rest pose as Personality stores it: local values by name, the root at zero.
        void Store(Transform t)
        {
            lcr[t.name] = t.localRotation;
            lct[t.name] = t == root ? Vector3.zero : t.localPosition;
            lcs[t.name] = t.localScale;
            isBone[t.name] = t != root;
            for (int i = 0; i < t.childCount; i++) Store(t.GetChild(i));
        }

        CloneExporter Take()
        {
            root = new GameObject("Actor" + Guid.NewGuid().ToString("N")).transform;
            hips = Bone("Hips", root, new Vector3(0, 1, 0));
            spine = Bone("Spine", hips, new Vector3(0, 0.1f, 0));
            Bone("Head", spine, new Vector3(0, 0.5f, 0));
            Bone("LeftUpperLeg", hips, new Vector3(-0.1f, -0.05f, 0));
            Bone("RightUpperLeg", hips, new Vector3(0.1f, -0.05f, 0));
            Store(root);
            var exporter = new CloneExporter(false, "clone.clone");
            exporter.Clone(root, ignore, lcr, lct, lcs, isBone, false);
            exporter.AddKeys(root, ignore, lcr, lct, lcs, isBone, false, 0f, 3);
            for (int i = 0; i < 10; i++)
            {
                hips.localPosition = new Vector3(0.01f * i, 1, 0);
                spine.localRotation = Quaternion.Euler(3 * i, 0, 0);
                exporter.AddKeys(root, ignore, root, isBone, "Hips", 100 + 10 * i, false, 3);
            }
            return exporter;
        }

        static double[] Numbers(string line) =>
            line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();

        [Fact]
        public void BvhHoldsTheRigsJointsAndAFrameEveryStepAtTheChosenFps()
        {
            var exporter = Take();
            var name = Path.Combine(dir, "take");
            exporter.ExportBVH(name, -1, "Hips", 1 / 25f);
            exporter.Destroy();

            var lines = File.ReadAllLines(name + ".bvh");
            Assert.Equal(new[] { "ROOT Hips", "JOINT Spine", "JOINT Head", "JOINT LeftUpperLeg", "JOINT RightUpperLeg" },
                lines.Select(l => l.Trim()).Where(l => l.StartsWith("ROOT") || l.StartsWith("JOINT")));
            // Offsets in cm: the spine sits 10 cm above the hips.
            Assert.Equal(new[] { 0.0, 10, 0 }, Numbers(lines[Array.FindIndex(lines, l => l.Trim() == "JOINT Spine") + 2].Trim().Substring(7)));
            int motion = Array.IndexOf(lines, "MOTION");
            // From 0 to 190 ms every 40 ms: 0, 40, 80, 120, 160.
            Assert.Equal("Frames: 5", lines[motion + 1]);
            Assert.Equal(0.04, Numbers(lines[motion + 2].Substring("Frame Time:".Length))[0], 6);
            var frames = lines.Skip(motion + 3).Select(Numbers).ToArray();
            Assert.Equal(5, frames.Length);
            Assert.All(frames, f => Assert.Equal(6 + 3 * 4, f.Length));
            // 160 ms is the seventh key: hips at x -6 cm (x is flipped), the spine's x rotation (its second channel) 18 degrees.
            Assert.Equal(-6, frames[4][0], 3);
            Assert.Equal(100, frames[4][1], 3);
            Assert.Equal(18, frames[4][7], 3);
            Assert.Equal(6, frames[3][7], 3);
        }

        [Fact]
        public void FbxHoldsTheSameNodesAndKeys()
        {
            var exporter = Take();
            var name = Path.Combine(dir, "take");
            exporter.ExportFBX(name, CloneExporter.FBXFileVersion.FBX201600.ToString(), false, false, false, 30, -1);
            exporter.Destroy();

            var text = File.ReadAllText(name + ".fbx");
            Assert.StartsWith("; FBX 7.5.0 project file", text);
            var models = Regex.Matches(text, "Model: (\\d+), \"Model::([^\"]+)\"").ToDictionary(m => m.Groups[2].Value, m => m.Groups[1].Value);
            Assert.Equal(new[] { root.name, "Hips", "Spine", "Head", "LeftUpperLeg", "RightUpperLeg" }, models.Keys);
            Assert.Contains($"C: \"OO\",{models["Spine"]},{models["Hips"]}", text);

            // The keys of one curve: the curve node on the model's property, then its curve for the axis.
            (double[] times, double[] values) Curve(string node, string property, string axis)
            {
                var curveNode = Regex.Match(text, $"C: \"OP\",(\\d+),{models[node]}, \"{property}\"").Groups[1].Value;
                var curve = Regex.Match(text, $"C: \"OP\",(\\d+),{curveNode}, \"d\\|{axis}\"").Groups[1].Value;
                var body = Regex.Match(text, $"AnimationCurve: {curve},.*?\n\t}}", RegexOptions.Singleline).Value;
                double[] Keys(string key) => Numbers(Regex.Match(body, key + ": \\*\\d+ \\{\\s*a: ([^\n]*)").Groups[1].Value);
                return (Keys("KeyTime"), Keys("KeyValueFloat"));
            }
            var frames = Enumerable.Range(0, 10);
            var spine = Curve("Spine", "Lcl Rotation", "X");
            Assert.Equal(new[] { 0.0 }.Concat(frames.Select(i => (100 + 10 * i) * 46186158.0)), spine.times);
            Assert.Equal(new[] { 0.0 }.Concat(frames.Select(i => 3.0 * i)), spine.values.Select(v => Math.Round(v, 3)));
            var hipsX = Curve("Hips", "Lcl Translation", "X");
            Assert.Equal(new[] { 0.0 }.Concat(frames.Select(i => -1.0 * i)), hipsX.values.Select(v => Math.Round(v, 3) + 0.0));
            Assert.Single(Curve("Spine", "Lcl Translation", "X").times);
        }
    }
}
