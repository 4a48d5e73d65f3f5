/*
 * Runs whole jobs of the studio end to end. The studio is started as the program would start it,
 * and a simulated suit process (LiveSuitTests.Simulator) sends data to ports picked free on this
 * machine. StartWithSuit returns only once the live actor "SIM" can be recorded, and SelectProject
 * gives each test a fresh project folder. The tests then record takes, play them back, drive the
 * REST page, and forward frames over UDP or OSC. Settings persist in the shared data folder for
 * the whole process, so tests that change forwarding settings set them back. Each test ends with
 * Stop, which ends the suit process and clears the scene.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Studio;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Setting = Jalvorix.Studio.SolutionSettingsManager.Setting;

namespace Studio.Tests
{
    // The jobs as they run from the program's start, with the suit stand-in streaming to it.
    public class StudioJobsTests
    {
        static int FreeUdp()
        {
            // Binding to port 0 makes the OS pick a free port; the socket is disposed, so the port
            // is released for the studio or the suit to take.
            using (var probe = new UdpClient(0)) return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }

        static int FreeTcp()
        {
            // Same as FreeUdp but for TCP on loopback; Stop releases the port before it is used.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // The studio from its start, its ports set as the user would (after the start: a setting change
        // also reaches the handlers of earlier tests' scenes), and the suit stand-in streaming to it.
        internal static Process StartWithSuit(Func<GameObject> start = null)
        {
            (start ?? StudioStart.CreateScene)();
            int port = FreeUdp();
            // The port range setting is given one port, as a string.
            SolutionSettingsManager.SetString(Setting.studio_port_range, port.ToString());
            var sender = Jalvorix.Smartsuit.Networking.CommandSender.I;
            sender.smartsuitPort = FreeUdp();
            sender.commandPort = FreeUdp();
            // The simulator is told the studio's data port and both command ports, so both ends
            // agree.
            var suit = LiveSuitTests.Simulator(port, sender.smartsuitPort, sender.commandPort);
            // Waits up to ten seconds until the suit's live actor exists and reports Recordable;
            // tests can record as soon as this returns.
            Scene.Until(() => ActorsManager.I.GetLiveByName("SIM") != null && ActorsManager.I.GetLiveByName("SIM").Recordable, 10);
            return suit;
        }

        static void Stop(Process suit)
        {
            // WaitForExit after Kill makes sure the process is gone before the scene is cleared,
            // so no more packets arrive from it.
            suit.Kill();
            suit.WaitForExit();
            Scene.Clear();
        }

        // A project of its own opened, and its folder selected in the explorer as a user would.
        internal static string SelectProject()
        {
            // A GUID in "N" format is 32 hex digits with no hyphens, which gives a new folder name
            // on every call.
            var path = Path.Combine(Path.GetTempPath(), "studio-project-" + Guid.NewGuid().ToString("N"));
            // The scene-1 subfolder gives the explorer a row to click.
            Directory.CreateDirectory(Path.Combine(path, "scene-1"));
            StudioStart.selectedSolution.Value = StoreWarehouse.Get<StoreSolution>().CreateSolution(path);
            // One frame lets the explorer list the new solution before its row is clicked.
            Scene.Frames(1);
            ProjectJobsTests.Console("click " + ProjectJobsTests.Row("scene-1"));
            return StudioStart.selectedDirectory.Value;
        }

        static string Record(Action toggle)
        {
            toggle();
            // 30 frames 10 ms apart make the take last at least 300 ms of wall time.
            Scene.Frames(30, 10);
            toggle();
            // One frame for the stop to be handled before the take's path is read.
            Scene.Frames(1);
            return StudioStart.activeRecording.Value.fullpath;
        }

        /// <summary>
        /// The left upper arm, found through the humanoid Animator, is the bone the tests watch for
        /// movement.
        /// </summary>
        static Transform Arm(SmartsuitStudioActor actor) { return actor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.LeftUpperArm); }

        [Fact]
        public void LiveActorAppearsAndTurns()
        {
            var suit = StartWithSuit();
            var actor = ActorsManager.I.GetLiveByName("SIM");
            // The live actor's object name is the suit name with an "L_" prefix.
            Assert.Equal("L_SIM", actor.name);
            Transform otherArm = actor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightUpperArm);
            Quaternion before = Arm(actor).rotation, otherBefore = otherArm.rotation;
            Scene.Frames(10, 10);
            Assert.True(Quaternion.Angle(before, Arm(actor).rotation) > 1);
            // The arm turns about the forward axis only, the other arm keeps its pose.
            Assert.True(Vector3.Angle(Arm(actor).rotation * Quaternion.Inverse(before) * Vector3.forward, Vector3.forward) < 1f);
            Assert.True(Quaternion.Angle(otherBefore, otherArm.rotation) < 1f);
            Stop(suit);
        }

        [Fact]
        public void RecordHotkeyLeavesATakeAndItsMeta()
        {
            var suit = StartWithSuit();
            var folder = SelectProject();
            // The hotkey is sent as the key code the recorder itself listens for.
            var path = Record(() => EngineLoop.Command("key " + SuitDataRecorder.I.recKC));
            // The first take in an empty folder is named take-1.srec.
            Assert.Equal(Path.Combine(folder, "take-1.srec"), path);
            Assert.True(File.Exists(path + ".meta"));
            var take = RecInfo.Load(path);
            Assert.Equal("SIM", take.ssrInfo.Single().suitname);
            // The upper bound grows with duration. For example, a 0.3 s take allows 100 × 0.3 + 2
            // = 32 frames, and any take needs at least 3.
            Assert.InRange(take.FramesCount, 3, 100 * take.Duration + 2);
            Stop(suit);
        }

        [Fact]
        public void ADroppedTakeLeavesNoFileAndTheNextTakeIsClean()
        {
            var suit = StartWithSuit();
            var folder = SelectProject();
            // The dropdown item's path carries its index in the filter list, so the index of
            // StraightFilter is looked up, not fixed.
            int index = Array.FindIndex(DataSourceManager.I.sources.filters.Data, s => s.type == typeof(StraightFilter));
            string live = "\"Studio/Canvas/LiveFilters/Dropdown List/Item " + index + ": Soft Straight/Switch\"";
            // The filter list is opened first so that its item can be clicked.
            PanelJobsTests.Console("click Studio/Canvas/LiveFilters");
            PanelJobsTests.Console("click " + live);
            // Stopped in the frame it started, the take has no frames: it is dropped.
            SuitDataRecorder.I.ToggleRecording();
            SuitDataRecorder.I.ToggleRecording();
            Scene.Frames(1);
            // GetFiles lists files only, so the scene-1 folder does not count; no .srec and no
            // .meta may be left.
            Assert.Empty(Directory.GetFiles(folder));
            // The next take is still named take-1, so the dropped take did not use up the number.
            var path = Record(SuitDataRecorder.I.ToggleRecording);
            PanelJobsTests.Console("click " + live);
            Assert.Equal(Path.Combine(folder, "take-1.srec"), path);
            // The meta file must list exactly one filter, the one switched on while recording.
            Assert.IsType<StraightFilter>(Assert.Single(StoreWarehouse.Get<StoreRecMetaFile>().Load(path + ".meta").filters));
            Stop(suit);
        }

        [Fact]
        public void TheRecordButtonRecordsATakeShowingItsDuration()
        {
            var suit = StartWithSuit();
            var folder = SelectProject();
            const string record = "Studio/Canvas/Timeline/RecorderPanel/Record";
            EngineLoop.Command("click " + record);
            Scene.Frames(30, 10);
            // The time shown while recording is the wall time so far: more than nothing, however loaded the machine.
            Assert.Matches("Duration = \"(?!0[.,]00)\\d+[.,]\\d\\d s\"", PanelJobsTests.Console("ls " + record));
            EngineLoop.Command("click " + record);
            Scene.Frames(1);
            Assert.True(RecInfo.Load(Path.Combine(folder, "take-1.srec")).FramesCount > 2);
            // Once stopped, the duration text is empty again.
            Assert.Contains("Duration = \"\"", PanelJobsTests.Console("ls " + record));
            Stop(suit);
        }

        [Fact]
        public void LoadedTakePosesAPlaybackActor()
        {
            var suit = StartWithSuit();
            SelectProject();
            var path = Record(SuitDataRecorder.I.ToggleRecording);
            // LoadPlayback returns true when the take is loaded.
            Assert.True(RawPlayback.LoadPlayback(RecInfo.Load(path)));
            Scene.Frames(1);
            // The playback actor takes the suit name from the take.
            var actor = ActorsManager.I.GetPlaybackByName("SIM");
            Quaternion first = Arm(actor).rotation;
            RawPlayback.PlayS();
            Scene.Frames(10, 10);
            // Frames 10 ms apart let playback move the arm by more than 1 degree.
            Assert.True(Quaternion.Angle(first, Arm(actor).rotation) > 1);
            Stop(suit);
        }

        [Fact]
        public void RestApiClientPageRecordsATakeAndAWrongKeyIsRefused()
        {
            var suit = StartWithSuit();
            var folder = SelectProject();
            // The web server gets a free TCP port before it is switched on.
            SolutionSettingsManager.SetInt(Setting.studio_int_web_command_server_port, FreeTcp());
            PanelJobsTests.Console("call Studio RemoteControl SetSetting studio_bool_web_command_server true");
            // The port is read back from the setting, so the URL matches what the server uses.
            var root = "http://localhost:" + SolutionSettingsManager.GetInt(Setting.studio_int_web_command_server_port) + "/v1/";
            string key = SolutionSettingsManager.GetString(Setting.studio_string_rest_service_api_key);
            using (var http = new HttpClient())
            {
                // Routes are resolved against .../v1/KEY/client, so "recording/start" replaces the
                // last segment and becomes .../v1/KEY/recording/start. A route starting with "/",
                // like "/v1/wrong/recording/start", replaces the whole path.
                Func<string, HttpResponseMessage> post = route =>
                {
                    // Each button posts an empty form.
                    var sent = http.PostAsync(new Uri(new Uri(root + key + "/client"), route), new FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string>()));
                    // Frames keep running while the request is pending; blocking on Result at once
                    // would stop the loop.
                    Scene.Until(() => sent.IsCompleted);
                    return sent.Result;
                };
                var page = http.GetStringAsync(root + key + "/client");
                Scene.Until(() => page.IsCompleted);
                // The page's buttons are forms posting to the routes beside it, under its key.
                var buttons = System.Text.RegularExpressions.Regex.Matches(page.Result, "action=\"([^\"]+)\"").Select(m => m.Groups[1].Value).ToArray();
                // The page must offer these three buttons, in this order.
                Assert.Equal(new[] { "recording/start", "recording/stop", "calibrate" }, buttons);
                var wrong = post("/v1/wrong/recording/start");
                Assert.Equal(HttpStatusCode.NotFound, wrong.StatusCode);
                // A wrong key in the path is answered with 404 and an INVALID_REQUEST body.
                Assert.Contains("INVALID_REQUEST", wrong.Content.ReadAsStringAsync().Result);
                Assert.True(post(buttons[0]).IsSuccessStatusCode);
                // Frames run between start and stop so the take has frames.
                Scene.Frames(30, 10);
                Assert.True(post(buttons[1]).IsSuccessStatusCode);
                Assert.True(post(buttons[2]).IsSuccessStatusCode);
                // The calibrate button starts the T-pose countdown.
                Scene.Until(() => ActorTPoser.I.countingDown);
            }
            // The server is switched off because this setting persists into later tests.
            SolutionSettingsManager.SetBool(Setting.studio_bool_web_command_server, false);
            // Waits for the meta file, which marks that the take has been written.
            Scene.Until(() => File.Exists(Path.Combine(folder, "take-1.srec.meta")));
            Assert.True(RecInfo.Load(Path.Combine(folder, "take-1.srec")).FramesCount > 2);
            Stop(suit);
        }

        [Fact]
        public void UdpForwardSendsTheLiveFrames()
        {
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // A five-second timeout keeps Receive from blocking forever if nothing arrives.
                listener.Client.ReceiveTimeout = 5000;
                SolutionSettingsManager.SetInt(Setting.studio_forward_port, ((IPEndPoint)listener.Client.LocalEndPoint).Port);
                SolutionSettingsManager.SetString(Setting.studio_forward_ip, "localhost");   // a host name is resolved on send
                // Forwarding is switched on before the start, so the studio forwards from the
                // start with these settings.
                SolutionSettingsManager.SetInt(Setting.studio_forward, 1);
                var suit = StartWithSuit();
                Scene.Until(() => listener.Available > 0);
                var from = new IPEndPoint(IPAddress.Any, 0);
                var packet = listener.Receive(ref from);
                SolutionSettingsManager.SetInt(Setting.studio_forward, 0);
                // Forwarding settings are set back, since they persist into later tests.
                SolutionSettingsManager.SetString(Setting.studio_forward_ip, "127.0.0.1");
                // The packet starts with the suit name as three ASCII bytes.
                Assert.Equal("SIM", Encoding.ASCII.GetString(packet, 0, 3));
                // After the first four bytes, the length must divide into 60-byte blocks. For
                // example, a 124-byte packet leaves 120 = 2 × 60.
                Assert.Equal(0, (packet.Length - 4) % 60);
                Stop(suit);
            }
        }

        [Fact]
        public void OscForwardSendsTheLiveSensors()
        {
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                listener.Client.ReceiveTimeout = 5000;
                var suit = StartWithSuit();
                // The OSC port is set on the live actor's component after the start, since the
                // actor exists only once the suit is streaming.
                ActorsManager.I.GetLiveByName("SIM").GetComponent<UniOSC.OSCForward>().oscOutPort = ((IPEndPoint)listener.Client.LocalEndPoint).Port;
                Scene.Until(() => listener.Available > 0);
                var from = new IPEndPoint(IPAddress.Any, 0);
                // An OSC address string ends with a null byte, so including \0 checks the whole
                // address, not just a prefix of it.
                Assert.StartsWith("/jalvorix-udoo1/sensor\0", Encoding.ASCII.GetString(listener.Receive(ref from)));
                Stop(suit);
            }
        }

        [Fact]
        public void FirstRunMakesTheDemoProjectAndProfile()
        {
            // Deleting both first-use keys makes this start take the first-run path.
            PlayerPrefs.DeleteKey("FirstUseProject1");
            PlayerPrefs.DeleteKey("FirstUseProfile1");
            var suit = StartWithSuit();
            // HOME points into the tests' data folder, so the demo project is made there.
            var demo = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Documents", "SmartsuitStudioProjects", "SmartsuitDemo");
            Assert.Contains(StudioStart.studioSettings.Value.solutions, s => s.path == demo);
            Assert.True(Directory.Exists(Path.Combine(demo, "scene-1")));
            // The demo profile must exist under its own name.
            Assert.Equal("DemoProfile", StoreWarehouse.Get<StoreBodyModel>().FindSameProfile("DemoProfile").name);
            Stop(suit);
        }
    }
}
