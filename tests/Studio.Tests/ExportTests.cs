using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Studio;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    // The export panel from the start's scene: the take's row loads it, CloneExportOptions.StartCloning plays it at
    // speed, and each playback actor's CloneActor keys its frames into the chosen exporter and writes its file at the
    // end of the pass.
    public class ExportTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid());

        public ExportTests() { Directory.CreateDirectory(dir); }
        public void Dispose()
        {
            if (RawPlayback.HasRecording) RawPlayback.UnloadPlayback();
            (CloneExportOptions.bvhFps, CloneExportOptions.fps, CloneExportOptions.hierarchy, CloneExportOptions.onlyBones) = (30, 30, true, false);
            CloneExportOptions.skeletonTarget = SkeletonTarget.DEFAULT;
            CloneExportOptions._Cloning = false;
            Directory.Delete(dir, true);
        }

        static double[] Numbers(string line) =>
            line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();

        // Two suit stand-ins streaming to the start's scene (SIM and S02), a take recorded with the record hotkey in a
        // project of its own, then exported in each format from its row's menu; the take as written.
        static RecInfo Export(params string[] formats)
        {
            var suits = new[] { StudioJobsTests.StartWithSuit(), null };
            try
            {
                int port = int.Parse(SolutionSettingsManager.GetString(SolutionSettingsManager.Setting.studio_port_range));
                suits[1] = LiveSuitTests.Simulator(port, LiveSuitTests.FreePort(), CommandSender.I.commandPort, name: "S02");
                Scene.Until(() => ActorsManager.I.GetLiveByName("S02") != null && ActorsManager.I.GetLiveByName("S02").Recordable, 10);
                StudioJobsTests.SelectProject();
                Console("key R");
                Scene.Frames(30, 10);
                Console("key R");
                Console("click " + ProjectJobsTests.Row("take-1") + " right");
                Console("click Studio/Canvas/ExplorerMenu/Export");
                foreach (var format in formats)
                {
                    Console("click " + Panel + format);
                    Console("click " + Panel + "Export");
                    Scene.Until(() => !CloneExportOptions._Cloning && File.Exists(Path.Combine(CloneExportOptions.filename, "scene-1", "take-1_S02." + format.ToLower())));
                }
            }
            finally { foreach (var suit in suits) if (suit != null) { suit.Kill(); suit.WaitForExit(); } }
            return RecInfo.Load(StudioStart.activeRecording.Value.fullpath);
        }

        // Two angles apart, modulo whole turns.
        static double Turn(double a, double b) => Math.Abs(Math.IEEERemainder(a - b, 360));

        [Fact]
        public void EachSuitOfATwoSuitTakeIsARowAKeyAndAFrameEndingOnItsLastPoseInCsvFbxAndBvh()
        {
            var take = Export("CSV", "FBX", "BVH");
            Assert.Equal(new[] { "S02", "SIM" }, take.ssrInfo.Select(s => s.suitname).OrderBy(n => n, StringComparer.Ordinal));
            // Each suit's last pose as the timeline's end shows it.
            Console("click Studio/Canvas/Timeline/RecorderPanel/Advanced");
            Console("click Studio/Canvas/Timeline/RecorderPanel/AdvancedPlayback/End");
            foreach (var suit in take.ssrInfo)
            {
                var file = Path.Combine(CloneExportOptions.filename, "scene-1", "take-1_" + suit.suitname);
                var actor = ActorsManager.I.GetPlaybackByName(suit.suitname);
                var arm = actor.Bone(HumanBodyBones.LeftUpperArm);

                // CSV: a row a frame, the last with the arm's last (world) rotation.
                var lines = File.ReadAllLines(file + ".csv");
                Assert.Equal(suit.FramesCount, lines.Length - 1);
                var q = Numbers(lines.Last()).Skip(Array.IndexOf(lines[0].Split(','), "LeftUpperArm_Q_x")).Select(v => (float)v).ToArray();
                Assert.True(Quaternion.Angle(arm.rotation, new Quaternion(q[0], q[1], q[2], q[3])) < 0.1f);

                // FBX: the rig's nodes; the T-pose key at 0, then a key a frame, the last with the arm's last local
                // rotation (mirrored across x, as Euler angles); translation keyed on the hips only.
                var text = File.ReadAllText(file + ".fbx");
                Assert.StartsWith("; FBX 7.5.0 project file", text);
                var models = Regex.Matches(text, "Model: (\\d+), \"Model::([^\"]+)\"").ToDictionary(m => m.Groups[2].Value, m => m.Groups[1].Value);
                Assert.Subset(models.Keys.ToHashSet(), actor.Bone(HumanBodyBones.Hips).GetComponentsInChildren<Transform>().Select(t => t.name).Append("JalvorixGuy_root").ToHashSet());
                Assert.Contains($"C: \"OO\",{models["Spine"]},{models["JalvorixGuy_Hips"]}", text);
                double[] Keys(string node, string property, string axis, string key)
                {
                    var curveNode = Regex.Match(text, $"C: \"OP\",(\\d+),{models[node]}, \"{property}\"").Groups[1].Value;
                    var curve = Regex.Match(text, $"C: \"OP\",(\\d+),{curveNode}, \"d\\|{axis}\"").Groups[1].Value;
                    var body = Regex.Match(text, $"AnimationCurve: {curve},.*?\n\t}}", RegexOptions.Singleline).Value;
                    return Numbers(Regex.Match(body, key + ": \\*\\d+ \\{\\s*a: ([^\n]*)").Groups[1].Value);
                }
                var times = Keys("LeftUpperArm", "Lcl Rotation", "X", "KeyTime").Select(t => t / 46186158).ToArray();
                var euler = new[] { "X", "Y", "Z" }.Select(axis => Keys("LeftUpperArm", "Lcl Rotation", axis, "KeyValueFloat")).ToArray();
                Assert.Equal(suit.FramesCount + 1, times.Length);
                Assert.Equal(0.0, times[0]);
                var local = arm.localRotation;
                Assert.True(Quaternion.Angle(new Quaternion(-local.x, local.y, local.z, -local.w), Quaternion.Euler((float)euler[0].Last(), (float)euler[1].Last(), (float)euler[2].Last())) < 0.1f);
                Assert.Single(Keys("Spine", "Lcl Translation", "X", "KeyTime"));

                // BVH: frame i at i / fps from the T-pose key holds the key then in force, enough frames that the last
                // reaches the last key (its channels: the hips' position, then Y, X, Z rotations a joint).
                var bvh = File.ReadAllLines(file + ".bvh");
                int motion = Array.IndexOf(bvh, "MOTION");
                var frames = bvh.Skip(motion + 3).Select(Numbers).ToArray();
                double step = 1000 * (double)(1 / CloneExportOptions.bvhFps);
                Assert.Equal(("Frames: " + frames.Length, "Frame Time: 0.033333"), (bvh[motion + 1], bvh[motion + 2]));
                Assert.True((frames.Length - 2) * step < times.Last() && times.Last() <= (frames.Length - 1) * step);
                int c = 3 + 3 * bvh.Select(l => l.Trim()).Where(l => l.StartsWith("ROOT") || l.StartsWith("JOINT")).ToList().IndexOf("JOINT LeftUpperArm");
                for (int i = 0; i < frames.Length; i++)
                {
                    int k = Array.FindLastIndex(times, t => t <= i * step);
                    Assert.True(Turn(frames[i][c + 1], euler[0][k]) < 1e-3 && Turn(frames[i][c], euler[1][k]) < 1e-3 && Turn(frames[i][c + 2], euler[2][k]) < 1e-3, "frame " + i);
                }
            }
        }

        [Fact]
        public void AnExportWithNothingLoadedWritesNothingAndSaysSo()
        {
            // The take's file is damaged once the panel lists it: its row can't load it, and nothing is loaded.
            var folder = PanelWithTake(10);
            var take = RawPlayback.currentRecording.fullpath;
            File.WriteAllBytes(take, File.ReadAllBytes(take).Take(30).ToArray());
            Console("click " + Panel + "CSV");
            var console = System.Console.Out;
            var log = new StringWriter();
            System.Console.SetOut(log);
            try { EngineLoop.Command("click " + Panel + "Export"); Scene.Frames(3); }
            finally { System.Console.SetOut(console); }

            Assert.False(CloneExportOptions._Cloning);
            Assert.Empty(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
            Assert.Contains("Nothing to export.", log.ToString());
        }

        const string Panel = "Studio/Canvas/ExportPanel/";
        static string Console(string line) => PanelJobsTests.Console(line);

        // The start's scene with its take loaded (RecordingTests.LoadedTake), shown in the export panel from the
        // explorer's menu on the take's row (or the timeline's export button); the take's export folder.
        string PanelWithTake(int frames, RecRegion region = null, bool fromTimeline = false)
        {
            RecordingTests.LoadedTake(frames);
            var take = RawPlayback.currentRecording;
            if (region != null)
            {
                RawPlayback.currentMetaFile.regions.Add(region);
                StoreWarehouse.Get<StoreRecMetaFile>().Save(take.MetafilePath, RawPlayback.currentMetaFile);
            }
            if (fromTimeline) Console("click Studio/Canvas/Timeline/RecorderPanel/ExportBtn");
            else
            {
                Console("click " + ProjectJobsTests.Row("scene-1") + "/Expand/Folder/OpenFolder");
                Console("click " + ProjectJobsTests.Row("take-1") + " right");
                Console("click Studio/Canvas/ExplorerMenu/Export");
            }
            return CloneExportOptions.filename;
        }

        [Fact]
        public void TheExportPanelWritesABvhAtTheFpsTypedInTheFolderChosen()
        {
            PanelWithTake(10);
            Console("click " + Panel + "BVH");
            Console("type " + Panel + "Resample/Fps 25");
            // A folder inside the project is kept in the project file relative to it.
            Console("click " + Panel + "Folder/Browse");
            var folder = Path.Combine(StudioStart.selectedSolution.Value.path, "Out");
            Console("call NativeFileBrowser NativeFileBrowser Answer " + folder);
            Assert.Equal(("/Out", folder), (StudioStart.currentProjectFile.Value.exportFolder, CloneExportOptions.filename));
            Console("click " + Panel + "Export");
            var bvh = Path.Combine(folder, "scene-1", "take-1_S01.bvh");
            Scene.Until(() => !CloneExportOptions._Cloning && System.IO.File.Exists(bvh));

            var lines = System.IO.File.ReadAllLines(bvh);
            int motion = Array.IndexOf(lines, "MOTION");
            Assert.Equal("Frame Time: 0.040000", lines[motion + 2]);
            // The playback actor's joints from the hips, each offset from its parent in cm (the spine 10 cm above the
            // hips, as the rig is scaled); as many frames as the header says, each with the hips' position and every
            // joint's rotation.
            var hips = ActorsManager.I.GetPlaybackByName("S01").Bone(HumanBodyBones.Hips);
            var joints = hips.GetComponentsInChildren<Transform>().Select(t => t.name).ToArray();
            Assert.Equal(joints, lines.Select(l => l.Trim()).Where(l => l.StartsWith("ROOT") || l.StartsWith("JOINT")).Select(l => l.Split(' ')[1]));
            var spine = Numbers(lines[Array.FindIndex(lines, l => l.Trim() == "JOINT Spine") + 2].Trim().Substring(7));
            Assert.Equal((0.0, Math.Round(10 * hips.lossyScale.y, 4), 0.0), (spine[0], Math.Round(spine[1], 4), spine[2]));
            var frames = lines.Skip(motion + 3).Select(Numbers).ToArray();
            Assert.Equal("Frames: " + frames.Length, lines[motion + 1]);
            Assert.All(frames, f => Assert.Equal(3 + 3 * joints.Length, f.Length));
        }

        [Fact]
        public void AFolderOutsideTheProjectIsTheOneUsedAfterTheProjectIsReopenedWithARowAFrame()
        {
            PanelWithTake(10, fromTimeline: true);
            var folder = Directory.CreateDirectory(Path.Combine(dir, "outside")).FullName;
            Console("click " + Panel + "Folder/Browse");
            Console("call NativeFileBrowser NativeFileBrowser Answer " + folder);
            // Another project opened from the dashboard, then this one again: its project file is read again.
            var name = StudioStart.currentProjectFile.Value.projectName;
            Console("click Studio/Canvas/Header/ProjectsBtn");
            Console("click Studio/Canvas/Projects/Recent/List/ProjectRow(Clone)[1]/Open");
            Console("click Studio/Canvas/Header/ProjectsBtn");
            var recent = GameObject.Find("Studio").transform.Find("Canvas/Projects/Recent/List").Cast<Transform>().ToList();
            Console("click Studio/Canvas/Projects/Recent/List/ProjectRow(Clone)[" + recent.FindIndex(r => r.GetComponent<ProjectRow>().pathTxt.text == name) + "]/Open");
            Assert.Equal(folder, CloneExportOptions.filename);
            Console("click " + ProjectJobsTests.Row("take-1") + " right");
            Console("click Studio/Canvas/ExplorerMenu/Export");
            Console("click " + Panel + "CSV");
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");   // a comma-decimal locale
            Console("click " + Panel + "Export");
            var csv = Path.Combine(folder, "scene-1", "take-1_S01.csv");
            try { Scene.Until(() => !CloneExportOptions._Cloning && System.IO.File.Exists(csv)); }
            finally { CultureInfo.CurrentCulture = culture; }

            var lines = System.IO.File.ReadAllLines(csv);
            Assert.StartsWith("Timestamp,JalvorixGuy_root_P_x,", lines[0]);
            // A row a frame, each once at its time as played (ms), as many numbers as the header has columns.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => 100.0 * i), lines.Skip(1).Select(l => Math.Round(Numbers(l)[0], 2)));
            Assert.All(lines.Skip(1), l => Assert.Equal(lines[0].Split(',').Length, Numbers(l).Length));
            // The last row holds the hips where the timeline's end shows them.
            Console("click Studio/Canvas/Timeline/RecorderPanel/Advanced");
            Console("click Studio/Canvas/Timeline/RecorderPanel/AdvancedPlayback/End");
            var hips = ActorsManager.I.GetPlaybackByName("S01").Bone(HumanBodyBones.Hips).position;
            var column = Array.IndexOf(lines[0].Split(','), "JalvorixGuy_Hips_P_x");
            Assert.Equal(new double[] { hips.x, hips.y, hips.z }, Numbers(lines[10]).Skip(column).Take(3));
        }

        [Fact]
        public void ACancelledExportWritesNothingAndSaysSo()
        {
            var folder = PanelWithTake(300, fromTimeline: true);
            Console("click " + Panel + "CSV");
            Console("click " + Panel + "Export");
            Scene.Until(() => CloneExportOptions._Cloning);
            Console("click Studio/Canvas/ExportIndicator/Cancel");
            Scene.Frames(5);

            Assert.False(CloneExportOptions._Cloning || RawPlayback.PlayingS);
            Assert.Empty(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
            Assert.Contains("Export cancelled: nothing was written.", Console("ls Studio/Canvas/Notifications/Container"));
        }

        [Fact]
        public void ARegionExportsJustItsSpanInAFileOfItsName()
        {
            var folder = PanelWithTake(10, new RecRegion { name = "intro", StartTime = 0.2f, EndTime = 0.5f });
            Assert.Contains("FileRow(Clone) = on", Console("ls " + Panel + "Files"));
            Console("click " + Panel + "CSV");
            Console("click " + Panel + "Hierarchy");
            Console("click " + Panel + "Export");
            // Without the hierarchy the take's folders join the project's name in the file's name.
            var csv = Path.Combine(folder, StudioStart.currentProjectFile.Value.projectName + "_scene-1_take-1_S01_intro.csv");
            Scene.Until(() => !CloneExportOptions._Cloning && System.IO.File.Exists(csv));

            var times = System.IO.File.ReadAllLines(csv).Skip(1).Select(l => Numbers(l)[0]).ToArray();
            // The frames from 0.2 s to the last before 0.5 s, timed from the region's start.
            Assert.Equal(new[] { 0.0, 100, 200 }, times.Select(t => Math.Round(t, 2)));
        }

        // Export clicked, the FBX written by the end of the take's loop.
        static string ExportedFbx(string folder)
        {
            Console("click " + Panel + "Export");
            var fbx = Path.Combine(folder, "scene-1", "take-1_S01.fbx");
            Scene.Until(() => !CloneExportOptions._Cloning && System.IO.File.Exists(fbx));
            return System.IO.File.ReadAllText(fbx);
        }

        [Fact]
        public void HumanBonesOnlyLeavesTheOtherNodesOutOfTheFbx()
        {
            var folder = PanelWithTake(10);
            Console("click " + Panel + "HumanBonesOnly");
            var text = ExportedFbx(folder);
            Assert.Contains("\"Model::JalvorixGuy_Hips\"", text);
            Assert.Contains("\"Model::LeftToes\"", text);
            Assert.DoesNotContain("\"Model::Body\"", text);
            Assert.DoesNotContain("\"Model::LeftHeel\"", text);
        }

        [Fact]
        public void TheTargetSkeletonIsTheOneExported()
        {
            var folder = PanelWithTake(10);
            Console("click " + Panel + "Target");
            Console("click \"" + Panel + "Target/Dropdown List/Item 1: MAX_BVHBIPED\"");
            var text = ExportedFbx(folder);
            // The skeleton's rig, without the actor's own children (its sensors' view).
            Assert.Contains("\"Model::LeftHeel\"", text);
            Assert.DoesNotContain("\"Model::InspectSensors\"", text);
        }
    }
}
