/*
 * Each test builds the studio scene with StudioStart.CreateScene, starts the suit simulator
 * process from LiveSuitTests.Simulator on three free ports, and drives the UI only through console
 * lines such as ls, click, hover, gui, press and key, whose text replies it searches. Because the
 * studio reacts over frames, most checks step the scene with Scene.Frames or poll with Scene.Until
 * until a condition holds. The tests judge results in three places: the card's text in the scene,
 * CommandSender.OldSuitRequests for commands the suit answered, and the simulator's own output
 * lines gathered through Process.OutputDataReceived. WithSuit owns setup and teardown, so every
 * test except the last runs its body inside it, and the simulator is killed even when an assertion
 * fails.
 */
using System;
using System.IO;
using System.Linq;
using Jalvorix.Smartsuit.Commands;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    // The actor's tools from the start's scene with the suit stand-in streaming, through the console.
    public class ActorPanelsTests
    {
        /// <summary>
        /// Unity adds "(Clone)" to the names of instantiated objects, so the card is found by its
        /// prefab name plus that suffix; tests add child names such as /Restart to reach its
        /// buttons.
        /// </summary>
        const string Card = "Studio/Canvas/Diagnostics/DiagnosticsCard(Clone)";

        /// <summary>
        /// Each call runs one console line and returns its text reply, which the tests search with
        /// Contains or a regex.
        /// </summary>
        static string Console(string line) => PanelJobsTests.Console(line);

        // The start's scene with the suit stand-in streaming to it (or to host); the job runs once the live actor has frames.
        static void WithSuit(Action<CommandSender> job, string magnetic = "0", string host = "127.0.0.1") { WithSuit((sender, suit) => job(sender), magnetic, host); }

        /// <summary>
        /// port is where the studio's receiver listens for the suit's stream, and suitPort and
        /// replyPort go to both the CommandSender and the simulator, so each test gets its own
        /// fresh set and does not clash with an earlier run.
        /// </summary>
        static void WithSuit(Action<CommandSender, System.Diagnostics.Process> job, string magnetic = "0", string host = "127.0.0.1")
        {
            int port = LiveSuitTests.FreePort(), suitPort = LiveSuitTests.FreePort(), replyPort = LiveSuitTests.FreePort();
            // A returning user: the first run's settings panel and walkthrough would block the other panels.
            Jalvorix.Studio.SolutionSettingsManager.SetBool(Jalvorix.Studio.SolutionSettingsManager.Setting.studio_first_time_local_settings, true);
            Jalvorix.Studio.SolutionSettingsManager.SetBool(Jalvorix.Studio.SolutionSettingsManager.Setting.studio_bool_first_time_walkthrough, true);
            var studio = StudioStart.CreateScene();
            var sender = studio.GetComponent<CommandSender>();
            // The sender's ports are set on the new scene before it is stepped for the first time.
            sender.smartsuitPort = suitPort;
            sender.commandPort = replyPort;
            Scene.Frames(1);
            // The receiver is moved to the free port that the simulator is told to stream to, so
            // frames from this test's simulator reach this scene.
            SmartsuitReceiver.I.RestartListening(port, port);
            var simulator = LiveSuitTests.Simulator(port, suitPort, replyPort, magnetic, host);
            try
            {
                // The wait only applies when the suit streams to loopback; with another host no
                // live actor appears until the suit is redirected, which the hijack test does
                // itself. The firmware check requires a live actor whose reported version matches
                // "1.2.3".
                if (host == "127.0.0.1") Scene.Until(() => ActorsManager.I.liveActors.Exists(a => a.FPS > 0 && a.FirmwareVersion == "1.2.3"), 10);
                job(sender, simulator);
            }
            finally { simulator.Kill(); simulator.WaitForExit(); }
            UnityEngine.Object.Destroy(studio);
            // Unity's Destroy takes effect only at the end of the frame, so one more frame removes
            // the studio before the next test builds its own.
            Scene.Frames(1);
        }

        static bool Acknowledged(CommandSender sender, SmartsuitCommandMSG command)
        {
            // True if any request the sender kept carries this command's byte and succeeded; a
            // command that was sent but never answered does not count.
            return sender.OldSuitRequests.Any(r => r.GetCommand() == (byte)command && r.Succeeded());
        }

        [Fact]
        public void TheLiveActorsCardShowsItsSensorsAndCommandsTheSuit()
        {
            var bubbles = Jalvorix.Studio.SolutionSettingsManager.Setting.studio_magnetic_bubbles;
            // The bubbles setting starts off, so the card's radar begins inactive for the checks
            // below.
            Jalvorix.Studio.SolutionSettingsManager.SetBool(bubbles, false);
            WithSuit(sender =>
            {
                // The card's fps counts over its first frames: wait for a full count.
                Scene.Until(() => System.Text.RegularExpressions.Regex.IsMatch(Console("ls " + Card), "FPS = \"[1-9][0-9]+\""));
                string card = Console("ls " + Card);
                Assert.Contains("Name = \"SIM\"", card);
                Assert.Matches("FPS = \"[1-9][0-9]+\"", card);
                var panel = DiagnosticsPanel.GetLivePanel(ActorsManager.I.GetLiveByName("SIM"));
                // Icon colors show which sensors the simulator reports: UpperArmLeft must show as
                // active and ToesLeft as off.
                Assert.Equal(panel.SensorColorActive, panel.sensorIcons.Single(i => i.sensor == "UpperArmLeft").icon.color);
                Assert.Equal(panel.SensorColorOff, panel.sensorIcons.Single(i => i.sensor == "ToesLeft").icon.color);
                // Its magnetic radar shows with the magnetic bubbles setting.
                Assert.Contains("MagRadar (inactive)", card);
                Jalvorix.Studio.SolutionSettingsManager.SetBool(bubbles, true);
                // No frame passes between SetBool and this ls, so the card must follow the setting
                // as soon as it changes.
                Assert.DoesNotContain("MagRadar (inactive)", Console("ls " + Card));
                Jalvorix.Studio.SolutionSettingsManager.SetBool(bubbles, false);
                Assert.Contains("MagRadar (inactive)", Console("ls " + Card));

                Console("hover " + Card);
                // Hovering the card shows a name bubble with the actor's name; "hover" with no
                // path ends the hover and hides it again.
                Assert.Contains("NameBubble(Clone)\n  Text = \"SIM\"", Console("ls"));
                Console("hover");
                Assert.Contains("NameBubble(Clone) (inactive)", Console("ls"));

                Console("click " + Card + "/Restart");
                Scene.Until(() => Acknowledged(sender, SmartsuitCommandMSG.CMD_RESTART));
                Console("click " + Card + "/Broadcast");
                // The Broadcast button toggles, and the proof is its tooltip turning to the
                // Unicast text.
                Scene.Until(() => Console("show " + Card + "/Broadcast").Contains("tip=\"Unicast"));
                Console("click " + Card + "/Raw");
                // Raw must switch the live actor off fused data, as shown in its CurrentState.
                Scene.Until(() => !ActorsManager.I.GetLiveByName("SIM").CurrentState.isUsingFuseData);
                Console("click " + Card + "/SelectProfile");
                // SelectProfile opens the selector for this actor, and a second click closes it.
                Assert.DoesNotContain("ProfileSelector (inactive)", Console("ls Studio/Canvas"));
                Assert.Equal(ActorsManager.I.GetLiveByName("SIM"), PanelProfileSelector.I.actor);
                Console("click " + Card + "/SelectProfile");
                Assert.Contains("ProfileSelector (inactive)", Console("ls Studio/Canvas"));
                Console("click " + Card + "/Focus");
                // Focus points CameraNavigation at this actor, and Unfocus clears it to null.
                Assert.Equal(ActorsManager.I.GetLiveByName("SIM"), JalvorixEditor.CameraNavigation.I.focusedActor);
                Console("click " + Card + "/Unfocus");
                Assert.Null(JalvorixEditor.CameraNavigation.I.focusedActor);
            });
        }

        [Fact]
        public void AProfileSelectedOnTheCardIsAppliedToTheSuit()
        {
            WithSuit((sender, suit) =>
            {
                var log = new System.Collections.Concurrent.ConcurrentQueue<string>();
                // DataReceivedEventArgs.Data is null once the output stream closes, which is why
                // the check below skips null lines.
                suit.OutputDataReceived += (o, line) => log.Enqueue(line.Data);
                var store = StoreWarehouse.Get<StoreBodyModel>();
                var ben = new Jalvorix.Smartsuit.BodyModel { name = "Ben", TotalHeight = 1.9f };
                store.Add(ben);
                Console("click " + Card + "/SelectProfile");
                // This clicks the ProfileHead clone whose index is Ben's index in the store's
                // profile array, so the list is expected to follow that array's order.
                Console("click \"Studio/Canvas/ProfileSelector/Profiles/ProfileHead(Clone)[" + System.Array.IndexOf(store.profiles.Data, ben) + "]\"");
                Console("click Studio/Canvas/ProfileSelector/Options/Apply");
                Scene.Until(() => Console("ls " + Card + "/Profile").Contains("Profile = \"Ben\""));
                // The expected tail is every float field of Ben's Body, each in invariant "0.###"
                // form and joined by spaces; for example, 0.45 gives "0.45" and 1.23456 gives
                // "1.235".
                var lengths = typeof(Jalvorix.Smartsuit.Body).GetFields().Where(f => f.FieldType == typeof(float))
                    .Select(f => ((float)f.GetValue(ben.body)).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
                Assert.Contains(log, line => line != null && line.EndsWith("body dimensions of Ben: " + string.Join(" ", lengths)));
            });
        }

        [Fact]
        public void TheHeadersCallTakesOverASuitStreamingElsewhereAndItsCardAppears()
        {
            WithSuit((sender, suit) =>
            {
                var log = new System.Collections.Concurrent.ConcurrentQueue<string>();
                suit.OutputDataReceived += (o, line) => log.Enqueue(line.Data);
                Scene.Frames(20, 10);
                Assert.DoesNotContain("DiagnosticsCard(Clone)", Console("ls Studio/Canvas/Diagnostics"));
                // The stand-in may still be starting: the call is made again until its suit answers, as a user would.
                Scene.Until(() =>
                {
                    Console("click Studio/Canvas/Header/HijackBtn");
                    Scene.Frames(30, 10);
                    return Console("ls Studio/Canvas/Diagnostics").Contains("Name = \"SIM\"");
                }, 15);
                // It was the suits' call (0xAE), which names this machine's address for the suit to stream to.
                Assert.Contains(log, line => line != null && line.StartsWith("command 0xAE from "));
            }, host: "198.51.100.1");   // an address for documentation, reached by no route here
        }

        [Fact]
        public void PoorDataWarningShowsWhileSensorsReportInterference()
        {
            WithSuit(sender =>
            {
                // Resources.FindObjectsOfTypeAll also finds inactive objects, so Single requires
                // exactly one warning panel in the scene, shown or hidden.
                Resources.FindObjectsOfTypeAll<PoorDataPanel>().Single().minSecondsToAppear = 0.5f;   // 4 s in the scene
                // The simulator runs with "3" as its magnetic argument instead of the default "0",
                // and the warning panel must become active under it.
                Scene.Until(() => !Console("ls Studio/Canvas").Contains("PoorDataPanel (inactive)"));
                Console("click Studio/Canvas/PoorDataPanel/DontShowAgain");
                // The first DontShowAgain click turns the poor data warning setting off; the
                // second click toggles it again before Close hides the panel.
                Assert.False(Jalvorix.Studio.SolutionSettingsManager.GetBool(Jalvorix.Studio.SolutionSettingsManager.Setting.studio_bool_poor_data_warning));
                Console("click Studio/Canvas/PoorDataPanel/DontShowAgain");
                Console("click Studio/Canvas/PoorDataPanel/Close");
                Assert.Contains("PoorDataPanel (inactive)", Console("ls Studio/Canvas"));
            }, "3");
        }

        [Fact]
        public void TheCardOpensTheSensorViewsOfItsActor()
        {
            WithSuit((sender, suit) =>
            {
                var actor = ActorsManager.I.GetLiveByName("SIM");
                var log = new System.Collections.Concurrent.ConcurrentQueue<string>();
                suit.OutputDataReceived += (s, e) => log.Enqueue(e.Data);
                Console("click " + Card + "/SensorStatus");
                // Opening SensorStatus draws the SensorDiagnostics window in L_SIM's GUI, and its
                // text must include the firmware "1.2.3" reported by the simulator.
                Scene.Until(() => Console("gui L_SIM").Contains("SensorDiagnostics:\n  box \"\"\n  \"Hub firmware:1.2.3\" [Show Raw Data]\n  \"#\" \"serial number\""));
                // The hub info's reply also gave its WiFi API (2.1.0), and its request succeeded.
                Assert.True(actor.SuitIds.WiFiAPI.SupportsNoBodymodel && Acknowledged(sender, SmartsuitCommandMSG.READ_HUB_INFO));
                foreach (var tool in new[] { "RawDiagnostics", "SensorPositions", "FootLocking" })
                    Assert.DoesNotContain(" at Jalvorix", Console("click " + Card + "/" + tool));
                // Opening SensorPositions and FootLocking must enable their components on the
                // actor.
                Assert.True(actor.GetComponent<SensorPositions>().enabled && actor.GetComponent<FootLockingShow>().enabled);
                // The raw view's row of the left upper arm follows the frames; its Reset restarts the suit.
                string Arm() => Console("gui L_SIM").Split('\n').FirstOrDefault(l => l.StartsWith("  \"22\" \"01\""));
                Scene.Until(() => Arm() != null);
                string arm = Arm();
                Scene.Frames(5, 10);
                // Five frames later the row's text must differ, showing it follows the incoming
                // data and is not a single snapshot.
                Assert.NotEqual(arm, Arm());
                Console("press L_SIM Reset");
                // Success is read from the simulator's own log, where the restart command must
                // appear as received from loopback and answered.
                Scene.Until(() => log.Contains("command 0x40 from 127.0.0.1, answered"));
                Console("click " + Card + "/InspectSensors");
                Scene.Frames(2, 10);
                string drawn = Console("gui L_SIM");
                Assert.Contains("inspectSensorsLinked:\n  \"\\nHips\"\n  \"A0\\n", drawn);
                Assert.Contains("[Zero]", drawn);
                // The raw display's Inclination must be below 85 degrees for this check to pass.
                Assert.True(actor.GetComponent<RawSensorDisplay>().Inclination < 85f);   // the hips sensor's field lies along gravity
                string view = Console("ls L_SIM/InspectSensors");
                Assert.DoesNotContain("Camera (inactive)", view);
                // The inspect view must hold exactly 19 SensorBox clones, and clicking
                // InspectSensors again turns its camera off.
                Assert.Equal(19, view.Split('\n').Count(l => l.Contains("SensorBox(Clone)")));
                Console("click " + Card + "/InspectSensors");
                Assert.Contains("Camera (inactive)", Console("ls L_SIM/InspectSensors"));
            });
        }

        [Fact]
        public void ThePersonalityButtonShowsTheActorAsTheSkeleton()
        {
            WithSuit(sender =>
            {
                var actor = ActorsManager.I.GetLiveByName("SIM");
                var skeleton = Resources.FindObjectsOfTypeAll<Personality>().Single(p => p.actor == actor && p.persona == Persona.SKELETON);
                Console("click " + Card + "/Expand");
                Scene.Frames(1);
                // Expanding the card must list exactly two personality buttons, and index [1] is
                // the skeleton's.
                Assert.Equal(2, DiagnosticsPanel.GetLivePanel(actor).personalityParent.childCount);
                Console("click \"" + Card + "/Personalities/PersonalityButton(Clone)[1]\"");
                Scene.Frames(3, 10);
                Assert.Equal(Persona.SKELETON, actor.GetComponent<ActorPersonalities>().activePersonality.persona);
                // With the skeleton active, the actor's own Body object is hidden and the
                // skeleton's geometry is shown.
                Assert.False(actor.transform.Find("Body").gameObject.activeSelf);
                Assert.True(skeleton.geometry.activeSelf);
                Transform arm = actor.Bone(HumanBodyBones.LeftUpperArm), copy = skeleton.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.LeftUpperArm);
                // The arm must be more than 1 degree from identity, so the match below cannot pass
                // with both bones simply at rest.
                Assert.True(Quaternion.Angle(Quaternion.identity, arm.rotation) > 1f);
                // The skeleton's upper arm must follow the actor's within 5 degrees.
                Assert.True(Quaternion.Angle(arm.rotation, copy.rotation) < 5f);
            });
        }

        [Fact]
        public void TheMachineLearningCaptureWritesItsCsv()
        {
            WithSuit(sender =>
            {
                Console("click " + Card + "/MachineLearning");
                // The panel opens for the card's suit, shown by its SuitName field.
                Assert.Contains("SuitName = \"SIM\"", Console("ls Studio/Canvas/MachineLearningPanel"));
                var ml = Jalvorix.Smartsuit.Studio.Research.MachineLearningPanel.I;
                (ml.delay, ml.recordTime) = (0.2f, 0.5f);   // 7 s and 60 s in the scene
                Console("click Studio/Canvas/MachineLearningPanel/Grab");
                // The panel's status returning to "doing nothing" marks the end of the delay and
                // the capture.
                Scene.Until(() => Console("ls Studio/Canvas/MachineLearningPanel").Contains("doing nothing"));
                string csv = Path.Combine(Application.dataPath, "export_ML.csv");
                // Deleting the file first means the lines read below come from this export, not
                // from an earlier run.
                File.Delete(csv);
                Console("click Studio/Canvas/MachineLearningPanel/Export");
                var lines = File.ReadAllLines(csv);
                File.Delete(csv);
                Assert.StartsWith("index,sensorCount,Hips_pos_x,Hips_pos_y,Hips_pos_z,", lines[0]);
                // The first data row must have as many comma-separated fields as the header.
                Assert.Equal(lines[0].Split(',').Length, lines[1].Split(',').Length);
                Assert.InRange(lines.Length - 1, 5, 15);   // 20 frames a second for 0.5 s
            });
        }

        // Closed and opened again for the same suit, the panel keeps its frames; a comma-decimal locale adds no columns.
        [Fact]
        public void TheMachineLearningPanelKeepsItsFramesAndItsColumns()
        {
            WithSuit(sender =>
            {
                Console("click " + Card + "/MachineLearning");
                var ml = Jalvorix.Smartsuit.Studio.Research.MachineLearningPanel.I;
                (ml.delay, ml.recordTime) = (0.2f, 0.5f);
                // Frames are grabbed once, and after Close and reopening the card the export runs
                // with no new grab, so any rows it writes must have come through the reopening.
                Console("click Studio/Canvas/MachineLearningPanel/Grab");
                Scene.Until(() => Console("ls Studio/Canvas/MachineLearningPanel").Contains("doing nothing"));
                Console("click Studio/Canvas/MachineLearningPanel/Close");
                Console("click " + Card + "/MachineLearning");
                string csv = Path.Combine(Application.dataPath, "export_ML.csv");
                File.Delete(csv);
                var culture = System.Globalization.CultureInfo.CurrentCulture;
                // de-DE writes decimals with a comma, so a value like 1.5 written in that culture
                // as "1,5" would split into two columns. The old culture is restored in finally
                // even if the export throws.
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                try { Console("click Studio/Canvas/MachineLearningPanel/Export"); }
                finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
                Assert.True(File.Exists(csv));
                var lines = File.ReadAllLines(csv);
                File.Delete(csv);
                // Equal counts show that no number in the first row added a field, although the
                // export ran under the comma-decimal culture.
                Assert.Equal(lines[0].Split(',').Length, lines[1].Split(',').Length);
            });
        }

        [Fact]
        public void TheDebugRecorderRecordsThreeTakesInTheirModes()
        {
            WithSuit(sender =>
            {
                // The debug recorder writes its takes into the project folder selected here.
                string folder = StudioJobsTests.SelectProject();
                Console("click Studio/Canvas/Header/DebugRecorderBtn");
                Console("click Studio/Canvas/DebugRecorderPanel/Intro/Start");
                Time.timeScale = 20;   // three 10 s captures and nine 1 s waits
                // timeScale is reset in finally, so a failed wait does not leave later tests
                // running fast.
                try { Scene.Until(() => !Console("ls Studio/Canvas/DebugRecorderPanel").Contains("Done (inactive)"), 10); }
                finally { Time.timeScale = 1; }
                string files = Console("ls Studio/Canvas/DebugRecorderPanel/Files");
                foreach (var take in new[] { "debug-rec-rnb", "debug-rec-fb", "debug-rec-fnb" })
                {
                    Assert.Contains(take, files);
                    // The .meta file can appear after the panel reports done, so each take is
                    // waited for before it is loaded.
                    Scene.Until(() => File.Exists(Path.Combine(folder, take + ".srec.meta")));
                    // Each take must record exactly one suit, named SIM.
                    Assert.Equal("SIM", RecInfo.Load(Path.Combine(folder, take + ".srec")).ssrInfo.Single().suitname);
                }
                // The recorder must have sent raw data and FFM mode commands and had both
                // answered.
                Assert.True(Acknowledged(sender, SmartsuitCommandMSG.CMD_RAW_DATA) && Acknowledged(sender, SmartsuitCommandMSG.CMD_FFM_MODE));
                var actor = ActorsManager.I.GetLiveByName("SIM");
                // After the takes the actor must go back to fused data with the body model
                // running.
                Scene.Until(() => actor.CurrentState.isUsingFuseData && actor.CurrentState.isRunningBodyModel);
            });
        }

        [Fact]
        public void TheLiveActorIsAGhostWhileATakeIsLoaded()
        {
            WithSuit(sender =>
            {
                var body = ActorsManager.I.GetLiveByName("SIM").transform.Find("Body").GetComponent<Renderer>();
                RawPlayback.UnloadPlayback();   // an earlier test's take may still be loaded
                Scene.Frames(30, 10);           // the ghost state is checked every 0.25 s
                Assert.Equal("Suit", body.sharedMaterial.name);
                StudioJobsTests.SelectProject();
                // Pressing R twice with frames in between is expected to leave a recording in
                // StudioStart.activeRecording, which is then loaded as playback.
                Console("key R");
                Scene.Frames(5, 10);
                Console("key R");
                Assert.True(RawPlayback.LoadPlayback(RecInfo.Load(StudioStart.activeRecording.Value.fullpath)));
                // While a take is loaded the live body uses the SuitTransparent material;
                // unloading brings back "Suit".
                Scene.Until(() => body.sharedMaterial.name == "SuitTransparent");
                RawPlayback.UnloadPlayback();
                Scene.Until(() => body.sharedMaterial.name == "Suit");
            });
        }

        [Fact]
        public void ASilentSuitsCardRemovesItsActor()
        {
            WithSuit((sender, suit) =>
            {
                var actor = ActorsManager.I.GetLiveByName("SIM");
                suit.Kill();
                // With the simulator killed, the actor runs out of time to live and its frame rate
                // drops to zero.
                Scene.Until(() => actor.TTL < 0 && actor.FPS <= 0, 10);
                Console("click " + Card + "/Visibility");
                // Clicking Visibility on a silent suit's card removes the actor as well as its
                // card.
                Assert.False(actor.actorAlive);
                Assert.DoesNotContain("DiagnosticsCard(Clone)", Console("ls Studio/Canvas/Diagnostics"));
            });
        }

        [Fact]
        public void AnimatorCopyPoseCopiesTheOriginalsPose()
        {
            // This test needs no suit: two rigs, and AnimatorCopyPose on the copy set to follow
            // the original and also move it.
            var original = LiveSuitTests.Rig();
            var copy = LiveSuitTests.Rig();
            var pose = copy.AddComponent<AnimatorCopyPose>();
            (pose.original, pose.move) = (original.GetComponent<Animator>(), true);
            // One frame first lets the new component start before the original is posed.
            Scene.Frames(1);
            var arm = original.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.LeftUpperArm);
            // A 60-degree turn about z on the upper arm and a moved hips give the copy a pose it
            // cannot already share.
            arm.rotation = Quaternion.Euler(0, 0, 60) * arm.rotation;
            original.transform.Find("Hips").position = new Vector3(1, 0.5f, 0);
            Scene.Frames(1);
            Assert.True(Quaternion.Angle(arm.rotation, copy.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.LeftUpperArm).rotation) < 0.1f);
            // With move set, the hips position is copied exactly, not only the bone rotations.
            Assert.Equal(new Vector3(1, 0.5f, 0), copy.transform.Find("Hips").position);
            UnityEngine.Object.Destroy(original);
            UnityEngine.Object.Destroy(copy);
            // Both rigs are destroyed and a frame passes so they do not linger into later tests.
            Scene.Frames(1);
        }
    }
}
