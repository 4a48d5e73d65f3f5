using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Networking.Studio;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Studio;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    // A take exported through the chain: CloneExportOptions.StartCloning plays it at speed, CloneActor keys each
    // frame into the chosen exporter and writes the file at the end; the export panel's row (ExportRecOption)
    // loads the take first. The take: ten frames of suit S01, 100 ms apart, the hips recorded at x = 1 cm a frame; the frame's hips and a 3 degree spine bend a frame pose the
    // placeholder humanoid (the pose filters are not in this scene).
    public class ExportTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid());
        readonly List<GameObject> scene = new List<GameObject>();
        Transform hips, spine;

        public ExportTests() { Directory.CreateDirectory(dir); }
        public void Dispose()
        {
            if (RawPlayback.HasRecording) RawPlayback.UnloadPlayback();
            (CloneExportOptions.bvhFps, CloneExportOptions.fps, CloneExportOptions.hierarchy, CloneExportOptions.onlyBones) = (30, 30, true, false);
            CloneExportOptions.skeletonTarget = SkeletonTarget.DEFAULT;
            CloneExportOptions._Cloning = false;
            scene.ForEach(UnityEngine.Object.Destroy);
            Scene.Frames(1);
            Directory.Delete(dir, true);
        }

        // Plays the take through the chain; the frames the playback posed while cloning: (ms, hips x, spine x degrees).
        List<(float, float, float)> Export(CloneActor.ExportType type, int frames = 10)
        {
            var studio = new GameObject("Studio");
            scene.Add(studio);
            studio.SetActive(false);
            studio.AddComponent<IOWarehouseSetup>();
            var stores = new SourceStore[] { ScriptableObject.CreateInstance<StoreRecMetaFile>() };
            typeof(StoreWarehouse).GetField("stores", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(studio.AddComponent<StoreWarehouse>(), stores);
            studio.AddComponent<SmartsuitStudioReceiver>();
            studio.AddComponent<Camera>().gameObject.AddComponent<JalvorixEditor.CameraNavigation>();
            studio.AddComponent<CloneExportOptions>();
            studio.SetActive(true);
            var rig = LiveSuitTests.Rig();
            scene.Add(rig);
            hips = rig.transform.Find("Hips");
            spine = hips.Find("Spine");
            var actor = rig.AddComponent<SmartsuitStudioActor>();
            actor.isPlayback = true;
            actor.actorAlive = false;   // as the actors manager leaves a playback actor until a take for it is loaded
            actor.isRecording = new BoolReference();
            actor.SetHubId("S01");
            var posed = new List<(float, float, float)>();
            actor.OnAfterFilters += (ref Frame hub) =>
            {
                hips.localPosition = hub.state.hipPos;
                spine.localRotation = Quaternion.Euler(3 * hub.state.currentFrame, 0, 0);
                if (CloneExportOptions._Cloning) posed.Add((hub.state.playbackTime * 1000, hips.localPosition.x, 3 * hub.state.currentFrame));
            };
            void Resurrect() => actor.actorAlive = true;   // what the actors manager does for the loaded take's suit
            var playback = rig.AddComponent<RawPlayback>();
            playback.playbackSpeed = new FloatReference();
            playback.isRecording = new BoolReference();
            playback.activeRecording = new RecInfoReference();
            var personality = rig.AddComponent<Personality>();
            personality.actor = actor;
            personality.geometry = new GameObject("Geometry");
            scene.Add(personality.geometry);
            personality.ignoreBones = new List<Transform>();
            rig.AddComponent<ScaleAvatar>();
            var clone = rig.AddComponent<CloneActor>();
            clone.currentSolution = new SolutionReference() { constantValue = new Solution() { path = dir } };
            clone.currentProjectFile = new ProjectFileReference() { constantValue = new ProjectFile() { projectName = "Dance" } };
            Scene.Frames(1);

            var rec = RecInfo.Create(dir, "take-1");
            var suit = new SSRInfo() { suitname = "S01", bodyModel = BodyModel.Default() };
            for (int i = 0; i < frames; i++)
            {
                suit.AddRaw(Encoding.ASCII.GetBytes("S01").Concat(new byte[1 + 60 * 19]).ToArray());
                suit.AddS(i * 0.1f);
                suit.AddHipPosition(new Vector3(0.01f * i, 1, 0));
                suit.AddVRs(new SSRInfo.VRTransform());
            }
            suit.AddT(0);
            rec.AddInfo(suit);
            CloneExportOptions.filename = Path.Combine(dir, "export");
            RecRegion region = null;
            if (frames > 0)
            {
                // The export panel's row: it loads the take, then the export starts.
                StudioSerializer_v1_2.WriteRecording(rec, rec.fullpath);
                var rows = new GameObject("Rows");
                scene.Add(rows);
                rows.SetActive(false);
                var row = rows.AddComponent<ExplorerRow>();
                (row.fullpath, row.path, row.currentSolution) = (rec.fullpath, "take-1.srec", clone.currentSolution);
                var option = rows.AddComponent<ExportRecOption>();
                option.Init(row, null);
                RawPlayback.OnFileLoaded += Resurrect;
                option.Export();
                RawPlayback.OnFileLoaded -= Resurrect;
                Assert.Equal(rec.fullpath, RawPlayback.currentRecording.fullpath);
                region = option.region;
            }
            posed.Clear();
            CloneExportOptions.StartCloning(type, region);
            Scene.Until(() => !CloneExportOptions._Cloning);
            return posed;
        }

        string File(string extension) => Path.Combine(dir, "export", "take-1_S01" + extension);

        static double[] Numbers(string line) =>
            line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();

        [Fact]
        public void CsvHasAHeaderAndARowAFrameAsPlayed()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");   // a comma-decimal locale
            var posed = Export(CloneActor.ExportType.ET_CSV);
            CultureInfo.CurrentCulture = culture;

            var lines = System.IO.File.ReadAllLines(File(".csv"));
            Assert.StartsWith("Timestamp,JalvorixGuy_root_P_x,", lines[0]);
            var hipsColumn = Array.IndexOf(lines[0].Split(','), "Hips_P_x");
            // A row a frame, each once: the rewinds before and after the pass are not keyed.
            Assert.Equal(10, posed.Count);
            Assert.Equal(posed.Count, lines.Length - 1);
            var rows = lines.Skip(1).Select(Numbers).ToArray();
            Assert.All(rows, row => Assert.Equal(1 + 7 * 22, row.Length));
            for (int i = 0; i < posed.Count; i++) Assert.Equal(posed[i].Item2, rows[i][hipsColumn], 5);
            for (int i = 0; i < posed.Count; i++) Assert.Equal(posed[i].Item1, rows[i][0], 2);
            // The last row is the take's last frame: at 900 ms, the hips at 9 cm.
            Assert.Equal(new[] { 900, 0.09 }, new[] { rows[9][0], rows[9][hipsColumn] }.Select(v => Math.Round(v, 5)));
        }

        [Fact]
        public void BvhHoldsTheRigsJointsAndAFrameEveryStepAtTheChosenFps()
        {
            CloneExportOptions.bvhFps = 25;
            Export(CloneActor.ExportType.ET_BVH);

            var lines = System.IO.File.ReadAllLines(File(".bvh"));
            Assert.Equal(hips.GetComponentsInChildren<Transform>().Select(t => t.name),
                lines.Select(l => l.Trim()).Where(l => l.StartsWith("ROOT") || l.StartsWith("JOINT")).Select(l => l.Split(' ')[1]));
            // Offsets in cm: the spine sits 10 cm above the hips.
            Assert.Equal(new[] { 0.0, 10, 0 }, Numbers(lines[Array.FindIndex(lines, l => l.Trim() == "JOINT Spine") + 2].Trim().Substring(7)));
            int motion = Array.IndexOf(lines, "MOTION");
            // Keys from 0 (the T-pose) to 1000 ms, every 40 ms.
            Assert.Equal("Frames: 26", lines[motion + 1]);
            Assert.Equal(0.04, Numbers(lines[motion + 2].Substring("Frame Time:".Length))[0], 6);
            var frames = lines.Skip(motion + 3).Select(Numbers).ToArray();
            Assert.Equal(26, frames.Length);
            Assert.All(frames, f => Assert.Equal(6 + 3 * 20, f.Length));
            // At 440 ms the key held (constant keys) is the take's fourth frame, keyed at 400 ms (100 ms after its
            // playback time): hips at x -3 cm (x is flipped), 1 m up, the spine's x rotation (its second channel) 9 degrees.
            Assert.Equal(-3, frames[11][0], 3);
            Assert.Equal(100, frames[11][1], 3);
            Assert.Equal(9, frames[11][7], 3);
            // The last frame (1000 ms) is the take's last: hips at -9 cm, the spine 27 degrees.
            Assert.Equal(new[] { -9.0, 27 }, new[] { frames[25][0], frames[25][7] }.Select(v => Math.Round(v, 3)));
        }

        [Fact]
        public void FbxHoldsTheSameNodesAndKeys()
        {
            var posed = Export(CloneActor.ExportType.ET_FBX);

            var text = System.IO.File.ReadAllText(File(".fbx"));
            Assert.StartsWith("; FBX 7.5.0 project file", text);
            var models = Regex.Matches(text, "Model: (\\d+), \"Model::([^\"]+)\"").ToDictionary(m => m.Groups[2].Value, m => m.Groups[1].Value);
            Assert.Equal(new[] { "JalvorixGuy_root" }.Concat(hips.GetComponentsInChildren<Transform>().Select(t => t.name)), models.Keys);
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
            // The T-pose at 0, then a key a frame played, 100 ms after its playback time; the last is the take's
            // last frame (the spine at 27 degrees).
            Assert.Equal((10, 27f), (posed.Count, posed[9].Item3));
            var times = new[] { 0.0 }.Concat(posed.Select(p => Math.Round(p.Item1 + 100.0)));
            var spine = Curve("Spine", "Lcl Rotation", "X");
            Assert.Equal(times.Select(t => t * 46186158), spine.times.Select(t => Math.Round(t / 46186158) * 46186158));
            Assert.Equal(new[] { 0.0 }.Concat(posed.Select(p => (double)p.Item3)), spine.values.Select(v => Math.Round(v, 3)));
            var hipsX = Curve("Hips", "Lcl Translation", "X");
            Assert.Equal(posed.Select(p => Math.Round(-100.0 * p.Item2, 3) + 0.0), hipsX.values.Skip(1).Select(v => Math.Round(v, 3) + 0.0));
            Assert.Single(Curve("Spine", "Lcl Translation", "X").times);
        }

        [Fact]
        public void AnExportWithNothingLoadedWritesNothingAndSaysSo()
        {
            var console = System.Console.Out;
            var log = new StringWriter();
            System.Console.SetOut(log);
            try { Export(CloneActor.ExportType.ET_CSV, 0); }
            finally { System.Console.SetOut(console); }

            Assert.False(CloneExportOptions._Cloning);
            Assert.False(Directory.Exists(Path.Combine(dir, "export")));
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
            Assert.Equal("Frame Time: 0.040000", lines[Array.IndexOf(lines, "MOTION") + 2]);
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
            Console("click " + Panel + "Export");
            var csv = Path.Combine(folder, "scene-1", "take-1_S01.csv");
            Scene.Until(() => !CloneExportOptions._Cloning && System.IO.File.Exists(csv));

            var lines = System.IO.File.ReadAllLines(csv);
            Assert.Equal(10, lines.Length - 1);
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
