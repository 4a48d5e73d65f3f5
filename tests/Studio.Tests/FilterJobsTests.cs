/*
 * Integration tests that drive a real studio scene and check how filters are created, run, edited,
 * saved with a take and restored. FilterJobsTests.Take writes a small synthetic take of suit S01
 * to a temporary folder, optionally with one filter in its .meta file, and the other two classes
 * reuse it. FilterJobsTests loads such takes through playback and the preprocessor,
 * FilterPanelJobsTests works the playback filter rack through console commands, and
 * FilterStartJobsTests covers the live filter list with a suit streaming and takes opened from the
 * explorer after a restart. The tests share static state (the managers' singletons, RawPlayback,
 * PlayerPrefs, CommandManager), so constructors build the scene and Dispose or Restart clear it.
 */
using System;
using System.Linq;
using System.Reflection;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Studio;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    public partial class FilterJobsTests : IDisposable
    {
        GameObject studio;
        LiveFiltersManager manager;

        public FilterJobsTests()
        {
            Scene.Frames(0);
            // Deleting the stored default live filters makes the scene start without live filters
            // left switched on by an earlier test.
            PlayerPrefs.DeleteKey("defaultLiveFilters");
            Studio();
        }

        // The start's scene: its stores (default live filters in PlayerPrefs, take .meta files) and its live filters manager.
        void Studio()
        {
            studio = StudioStart.CreateScene();
            // One frame lets the new scene's components start before LiveFiltersManager.I is read.
            Scene.Frames(1);
            manager = LiveFiltersManager.I;
        }

        public void Dispose()
        {
            // Unloading runs only when a recording is loaded, since some tests never load one.
            if (RawPlayback.currentRecording != null) RawPlayback.UnloadPlayback();
            // Clearing the command history keeps one test's undo steps out of the next.
            CommandManager.Clear();
            // Every FilteredActor in the scene is destroyed, including rigs made by LiveActor that
            // are not under the studio object.
            foreach (var actor in UnityEngine.Object.FindObjectsOfType<FilteredActor>()) UnityEngine.Object.Destroy(actor.gameObject);
            UnityEngine.Object.Destroy(studio);
            // Unity destroys objects at the end of a frame, so one frame lets the teardown finish
            // before the next test builds its scene.
            Scene.Frames(1);
        }

        static FilteredActor LiveActor()
        {
            var rig = StudioStart.Rig("Actor", null);
            rig.AddComponent<SmartsuitStudioActor>();
            var actor = rig.AddComponent<FilteredActor>();
            Scene.Frames(1);
            return actor;
        }

        // A take of suit S01 whose hips sensor walks along x as the function says (or each sensor reads, by frame and
        // index, the acceleration, quaternion, gyro and magnetometer given); the filter, if any, is saved in its .meta.
        internal static RecInfo Take(int frames, Func<int, float> hipsX, Filter saved = null, Func<int, int, float[]> reading = null)
        {
            // A new GUID folder per call keeps takes from different tests from overwriting each
            // other.
            var dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "studio-filters-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(dir);
            var take = RecInfo.Create(dir, "walk");
            var suit = new SSRInfo() { suitname = "S01", bodyModel = BodyModel.Default() };
            // Each frame holds one record per address, 19 in all. Without a reading function, only
            // the record with address 160 carries the hips value.
            int[] addresses = { 160, 1, 129, 2, 130, 3, 131, 161, 162, 163, 64, 33, 97, 34, 98, 35, 99, 36, 100 };
            for (int i = 0; i < frames; i++)
            {
                var raw = new System.IO.MemoryStream();
                var w = new System.IO.BinaryWriter(raw);
                // Every raw frame starts with the suit name's three characters and one further
                // byte.
                w.Write(new byte[] { (byte)'S', (byte)'0', (byte)'1', 0x18 });
                for (int s = 0; s < addresses.Length; s++)
                {
                    w.Write(new byte[] { (byte)addresses[s], 1, 2, 3 });
                    // Each sensor record is thirteen floats. By default, index 10 of address 160's
                    // record holds -hipsX(i) and every other value is fixed.
                    foreach (var f in reading?.Invoke(i, s) ?? new[] { 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, addresses[s] == 160 ? -hipsX(i) : 0, 0f, -1f }) w.Write(f);
                    w.Write(0u);
                }
                suit.AddRaw(raw.ToArray());
                // Frames are 0.1 s apart, so frame i plays at i * 0.1 s. HipsXAt, Run and the
                // tests' GoToS calls rely on this spacing.
                suit.AddS(i * 0.1f);
                // The stored hip position follows hipsX at a height of 1. For example, hipsX =
                // 0.02 * i puts frame 49 at x = 0.98.
                suit.AddHipPosition(new Vector3(hipsX(i), 1, 0));
                suit.AddVRs(new SSRInfo.VRTransform());
            }
            suit.AddT(0);
            take.AddInfo(suit);
            StudioSerializer_v1_2.WriteRecording(take, take.fullpath);
            // Without a filter, no .meta file is written and the take as created is returned.
            if (saved == null) return take;
            // The saved filter is tied to the take's only suit, S01.
            saved.actorName = "S01";
            var meta = new RecMetaFile();
            meta.filters.Add(saved);
            StoreWarehouse.Get<StoreRecMetaFile>().Save(take.MetafilePath, meta);
            // The take is read back from disk, so the returned RecInfo is loaded together with the
            // .meta file saved just above.
            return RecInfo.Load(take.fullpath);
        }

        // Loads the take as the studio does: the start's playback actor takes the filters from the .meta (the pose hook
        // changes it first) and the preprocessor runs them.
        FilteredActor LoadAndPreprocess(RecInfo take, Action<FilteredActor> pose = null)
        {
            // The first actor of the playback pool is the one that plays the take. The pose hook
            // runs before loading, so its changes are in place when the filters are read.
            var actor = ActorsManager.I.playbackPool[0].GetComponent<FilteredActor>();
            pose?.Invoke(actor);
            Assert.True(RawPlayback.LoadPlayback(take));
            // Loading starts preprocessing at once. The wait that follows gives up after the limit
            // passed to Scene.Until.
            Assert.True(FilteredActorPreprocessor.I.Preprocessing);
            Scene.Until(() => !FilteredActorPreprocessor.I.Preprocessing, 20);
            Assert.True(RawPlayback.PlayingS);
            // Playback is running once preprocessing ends. Pausing it keeps each GoToS seek at the
            // frame asked for.
            RawPlayback.PauseS();
            return actor;
        }

        static float HipsXAt(FilteredActor actor, int frame)
        {
            // Seeking to frame * 0.1 s matches Take's frame spacing, so the frame number indexes
            // the take directly.
            RawPlayback.GoToS(frame * 0.1f);
            return actor.Actor.Bone(HumanBodyBones.Hips).position.x;
        }

        [Fact]
        public void PreprocessorRunsTheFiltersOverTheWholeTakeAndDriftFixMovesItsEnds()
        {
            // The hips move 0.02 m per frame over 50 frames, so the drift filter's ends read from
            // the take are x = 0 at frame 0 and 0.98 at frame 49.
            var actor = LoadAndPreprocess(Take(50, i => 0.02f * i, new DriftFilter()));
            var drift = (DriftFilter)actor.GetFilterAtIndex(0);
            Assert.True(drift.valuesSet);
            Assert.Equal(0f, drift.userStartPosition.x, 3);
            Assert.Equal(0.98f, drift.userEndPosition.x, 3);
            // Shifting both ends by 1 m moves the whole path by 1 m. Frame 0 goes to 1, frame 25
            // goes from 0.5 to 1.5, and frame 49 goes to 1.98.
            drift.userStartPosition += Vector3.right;
            drift.userEndPosition += Vector3.right;
            Assert.Equal(1f, HipsXAt(actor, 0), 3);
            Assert.Equal(1.5f, HipsXAt(actor, 25), 3);
            Assert.Equal(1.98f, HipsXAt(actor, 49), 3);
        }

        [Fact]
        public void AFilterSettingSavedUnderACommaLocaleLoadsUnderAnother()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            try
            {
                // The German culture writes decimals with a comma, so the .meta file is saved as
                // 2,5 and must still read as 2.5 under the invariant culture.
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                var take = Take(2, i => 0, new JointLimitFilter() { adaptSpeed = 2.5f });
                System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                var read = StoreWarehouse.Get<StoreRecMetaFile>().Load(take.MetafilePath);
                // Single also checks that exactly one filter was saved.
                Assert.Equal(2.5f, ((JointLimitFilter)read.filters.Single()).adaptSpeed);
            }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        }

        // Live filters take their settings from the manager's dummy of their type, as the live panel edits it.
        T Add<T>(FilteredActor actor) where T : Filter
        {
            // A dummy of type T is added to the manager only when it has none, and the new live
            // filter reads its settings from that dummy.
            if (!manager.GetDummy<T>()) manager.dummyLiveFilters.Add(Activator.CreateInstance<T>());
            // T must carry a FilterClass attribute, because the first one found becomes the
            // filter's setup.
            var filter = (T)actor.AddFilter(new FilterStruct { type = typeof(T), Setup = (FilterClass)typeof(T).GetCustomAttributes(typeof(FilterClass), true)[0] });
            Scene.Frames(1);
            return filter;
        }

        /// <summary>
        /// Runs one step of a filter at frame * 0.1 s with an empty frame.
        /// </summary>
        static void Run(Filter filter, int frame = 0) { filter.PAfterFrame(frame * 0.1f, frame, new Frame()); }

        // One frame from the suit through the actor's filter chain.
        static void Feed(FilteredActor actor, float timestamp, Frame frame = default(Frame))
        {
            frame.timestamp = timestamp;
            // FrameReceived is non-public, so reflection finds it. An exception thrown inside it
            // arrives wrapped in a TargetInvocationException.
            typeof(FilteredActor).GetMethod("FrameReceived", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(actor, new object[] { frame });
        }
    }

    // The playback filter rack from the start, through the console, with a take of suit S01 loaded.
    public class FilterPanelJobsTests : IDisposable
    {
        /// <summary>
        /// Console paths into the rack. Row and Curve name the cloned filter row and its timeline.
        /// </summary>
        const string Rack = "Studio/Canvas/Filters", Row = Rack + "/Rows/FilterRow(Clone)", Curve = Row + "/Timelines/Timeline(Clone)";
        /// <summary>
        /// Field is the float field in the row's settings panel, and Speed is its input, which
        /// drives JointLimitFilter.adaptSpeed in these tests.
        /// </summary>
        const string Field = Curve + "/SettingsPanel/FilterPanel/Fields/Float(Clone)", Speed = Field + "/Input";
        readonly RecInfo take;

        public FilterPanelJobsTests()
        {
            Scene.Frames(0);
            StudioStart.CreateScene();
            Scene.Frames(1);
            // Advanced playback is switched on before the take loads. Dispose switches it off
            // again so later tests start without it.
            SolutionSettingsManager.SetBool(SolutionSettingsManager.Setting.studio_advanced_playback, true);
            // A 20-frame take with the hips standing still and no filter saved.
            take = FilterJobsTests.Take(20, i => 0);
            Load();
        }

        public void Dispose()
        {
            SolutionSettingsManager.SetBool(SolutionSettingsManager.Setting.studio_advanced_playback, false);
            RawPlayback.UnloadPlayback();
            Scene.Clear();
        }

        void Load()
        {
            // The take is reloaded from disk each time, so anything the rack saved to its .meta
            // file is read back. Two frames let the rack build its rows.
            Assert.True(RawPlayback.LoadPlayback(RecInfo.Load(take.fullpath)));
            Scene.Frames(2);
        }

        static string Console(string line) => PanelJobsTests.Console(line);

        static FilteredActor Actor { get { return ActorsManager.I.GetPlaybackByName("S01").GetComponent<FilteredActor>(); } }

        static JointLimitFilter AddJointLimit()
        {
            // The filter's position in the data source is the number of its item in the Add
            // dropdown.
            int index = Array.FindIndex(DataSourceManager.I.sources.filters.Data, s => s.type == typeof(JointLimitFilter));
            Console("click " + Rack + "/Add");
            // The path is quoted because it contains spaces.
            Console("click \"" + Rack + "/Add/Dropdown List/Item " + index + ": Joint Limit/Switch\"");
            Scene.Frames(1);
            Assert.Contains("Title = \"Joint Limit\"", Console("ls " + Row));
            // The rack starts empty, so the added filter sits at index 0.
            return (JointLimitFilter)Actor.GetFilterAtIndex(0);
        }

        // A key at the middle of the take, set to 0 with the 0 key.
        static void KeyTheMiddleToZero()
        {
            // Keys lie on the filter's 0 to 1 curve, so the middle of the take is curve time 0.5,
            // which the tests pass to Weight.
            RawPlayback.GoToS(RawPlayback.currentRecording.Duration / 2);
            Console("click " + Curve + "/Right/AddKey");
            Console("key Alpha0");
        }

        [Fact]
        public void AFilterAddedSetAndKeyedInTheRackIsSavedWithTheTakeAndRemoved()
        {
            var limit = AddJointLimit();
            Console("click " + Curve + "/Left/Settings");
            // Typing 2.5 and then 3 makes two undo steps, so the Ctrl+Z below goes back only to
            // 2.5, and the field shows it.
            Console("type \"" + Speed + "\" 2.5");
            Console("type \"" + Speed + "\" 3");
            Assert.Equal(3f, limit.adaptSpeed);
            Console("key LeftControl Z");
            Assert.Equal(2.5f, limit.adaptSpeed);
            Assert.Contains("Input = \"2.5\"", Console("ls \"" + Field + "\""));
            KeyTheMiddleToZero();
            Assert.Equal(0f, limit.Weight(0.5f), 3);

            // Reloading from disk shows that both the setting and the key were saved with the
            // take.
            Load();
            limit = (JointLimitFilter)Actor.GetFilterAtIndex(0);
            Assert.Equal(2.5f, limit.adaptSpeed);
            Assert.Equal(0f, limit.Weight(0.5f), 3);
            Console("click " + Curve + "/Left/Settings");
            Assert.Contains("Input = \"2.5\"", Console("ls \"" + Field + "\""));

            Console("click " + Curve + "/Left/Remove");
            Assert.DoesNotContain("FilterRow(Clone)", Console("ls " + Rack + "/Rows"));
            // The second reload shows that the removal was saved as well.
            Load();
            Assert.DoesNotContain("FilterRow(Clone)", Console("ls " + Rack + "/Rows"));
            Assert.False(Actor.HasFilter(typeof(JointLimitFilter)));
        }

        [Fact]
        public void ASettingTypedWithThreeDecimalsIsKeptWhole()
        {
            var limit = AddJointLimit();
            Console("click " + Curve + "/Left/Settings");
            // The value must keep all three decimals rather than being rounded when typed.
            Console("type \"" + Speed + "\" 2.125");
            Assert.Equal(2.125f, limit.adaptSpeed);
        }

        [Fact]
        public void OneClickOnAKeyOfAnOnOffCurveSelectsItAndADoubleClickFlipsIt()
        {
            // AutoWalkFilter is listed as Locomotion in the dropdown.
            int index = Array.FindIndex(DataSourceManager.I.sources.filters.Data, s => s.type == typeof(AutoWalkFilter));
            Console("click " + Rack + "/Add");
            Console("click \"" + Rack + "/Add/Dropdown List/Item " + index + ": Locomotion/Switch\"");
            Scene.Frames(2);
            Scene.Until(() => !Filter.CurrentlyPreprocessing);   // the curve is made
            var curve = Actor.GetFilterAtIndex(0).curves[0];
            // The third key on the curve, with a snapshot of all key values to compare against
            // after each click.
            string key = "\"" + Curve + "/Time/Curve/KeyFrame(Clone)[2]", keys = string.Join(",", curve.keys.ConvertAll(k => k.value));
            Console("click " + key + "\"");
            Assert.Equal(keys, string.Join(",", curve.keys.ConvertAll(k => k.value)));
            // Waiting keeps the next click apart from the previous one, so only the two handle
            // clicks below count as a double click.
            Scene.Frames(2, 200);
            Console("click " + key + "/HorizontalHandle\"");
            Assert.Equal(keys, string.Join(",", curve.keys.ConvertAll(k => k.value)));
            Console("click " + key + "/HorizontalHandle\"");   // a second click at once is a double click
            Assert.NotEqual(keys, string.Join(",", curve.keys.ConvertAll(k => k.value)));
        }

        [Fact]
        public void UndoOfACurveKeyRestoresTheCurveAndRedoKeysItAgain()
        {
            var limit = AddJointLimit();
            KeyTheMiddleToZero();
            // The new key sits at curve time 0.5 between the curve's two end keys.
            Assert.Equal(new[] { 0f, 0.5f, 1f }, limit.curves[0].keys.ConvertAll(k => k.time));
            // The first undo reverts the key's value to 1. The second removes the key, and the two
            // redos bring both steps back.
            Console("key LeftControl Z");
            Assert.Equal(1f, limit.Weight(0.5f), 3);
            Console("key LeftControl Z");
            Assert.Equal(new[] { 0f, 1f }, limit.curves[0].keys.ConvertAll(k => k.time));
            Console("key LeftControl LeftShift Z");
            Console("key LeftControl LeftShift Z");
            Assert.Equal(0f, limit.Weight(0.5f), 3);
        }
    }

    // The filters' jobs from the start, through the console: the live list with the suit stand-in streaming, and
    // the filters saved with a take, loaded from the explorer.
    public class FilterStartJobsTests
    {
        static string Console(string line) => PanelJobsTests.Console(line);

        // The console path of a part of the live list's item of that filter (the list opened).
        static string Item<T>(string part) where T : Filter
        {
            // The index in FilterStructs is the item number the list shows.
            int index = Array.FindIndex(LiveFiltersManager.I.FilterStructs, s => s.type == typeof(T));
            return "\"Studio/Canvas/LiveFilters/Dropdown List/Item " + index + ": " + LiveFiltersManager.I.FilterStructs[index].Title + part + "\"";
        }

        // As after a restart: the scene is gone, PlayerPrefs are read again and the start runs again.
        static void Restart()
        {
            Scene.Clear();
            ProjectsTests.ReloadPlayerPrefs();
            StudioStart.CreateScene();
            Scene.Frames(2);
        }

        // Whether the live actor's hips are there once it stands 0.5 m aside and 0.2 m up and the suit has posed it.
        static bool HipsAt(Vector3 at)
        {
            // Until the live actor SIM exists this returns false, so Scene.Until keeps polling.
            var actor = ActorsManager.I.GetLiveByName("SIM");
            if (actor == null) return false;
            // The root is set on every poll: 0.5 m along x and 0.2 m up.
            actor.transform.position = new Vector3(0.5f, 0.2f, 0);
            // Unity's Vector3 equality allows a difference of up to about 1e-5, so nearly equal
            // positions count as equal.
            return actor.Bone(HumanBodyBones.Hips).position == at;
        }

        [Fact]
        public void ALiveFilterSwitchedOnInTheListPosesTheLiveActorAndStaysOnAfterARestart()
        {
            var suit = StudioJobsTests.StartWithSuit();
            try
            {
                Console("click Studio/Canvas/LiveFilters");
                // Joint Limit is not among the list's active entries.
                Assert.DoesNotContain("Joint Limit", Console("ls Studio/Canvas/LiveFilters").Split('\n').Where(l => !l.Contains("(inactive)")));
                Console("click " + Item<TreadmillFilter>("/Switch"));
                Console("click " + Item<TreadmillFilter>("/Settings"));
                // With the treadmill's toggle on, the hips go to (0, 1, 0) whatever the actor's
                // own offset is.
                Console("click " + Item<TreadmillFilter>("/SettingsPanel/FilterPanel/Fields/Bool(Clone)/Toggle"));
                Scene.Until(() => HipsAt(new Vector3(0, 1, 0)));   // over the treadmill's anchor, locked vertically too

                Restart();
                Console("click Studio/Canvas/LiveFilters");
                Assert.Contains("Switch = on", Console("ls " + Item<TreadmillFilter>("")));
                // After the restart the filter is still on but the toggle is back at its default.
                // The hips then keep the 0.2 m lift (y = 1.2) while x stays at 0.
                Scene.Until(() => HipsAt(new Vector3(0, 1.2f, 0)), 10);   // its live settings are not kept
                Console("click " + Item<TreadmillFilter>("/Switch"));
                // With the filter off, the actor's 0.5 m offset shows again on x.
                Scene.Until(() => HipsAt(new Vector3(0.5f, 1.2f, 0)));
            }
            finally { suit.Kill(); suit.WaitForExit(); }
        }

        [Fact]
        public void EachLiveFilterSwitchesOnAndOffWithNoErrorAndStaysOffAfterARestart()
        {
            var suit = StudioJobsTests.StartWithSuit();
            try
            {
                var actor = ActorsManager.I.GetLiveByName("SIM");
                actor.RequestNoBodyData();   // the suit's own rotations, which Soft Straight works on
                Scene.Until(() => !actor.CurrentState.isRunningBodyModel);
                Console("click Studio/Canvas/LiveFilters");
                string log = "";
                // Lines starting with two spaces and "Item " are the dropdown's entries. Inactive
                // ones are skipped.
                foreach (var line in Console("ls \"Studio/Canvas/LiveFilters/Dropdown List\"").Split('\n').Where(l => l.StartsWith("  Item ") && !l.Contains("(inactive)")))
                {
                    // The item's name is the part of the line before " = ".
                    string item = "\"Studio/Canvas/LiveFilters/Dropdown List/" + line.Trim().Split(" = ")[0] + "/Switch\"";
                    log += Console("click " + item);
                    for (int i = 0; i < 10; i++) { System.Threading.Thread.Sleep(10); log += Console("ls " + item); }   // it starts, and runs on the suit's frames
                    log += Console("click " + item);
                }
                // At least one switch must have read on, so the clicks did take effect.
                Assert.Contains("Switch = on", log);
                Assert.DoesNotMatch("Exception|error:|Failed", log);

                Restart();
                // Each filter was switched off again, so none comes back on after the restart.
                Assert.Equal(0, LiveFiltersManager.I.ActiveFiltersCount);
            }
            finally { suit.Kill(); suit.WaitForExit(); }
        }

        [Fact]
        public void ATakesSavedFiltersAreInTheRackAndPoseItWhenTheExplorerLoadsItAfterARestart()
        {
            ProjectJobsTests.Start();
            // The hips walk 0.05 m per frame, and a treadmill filter is saved in the take's .meta
            // file.
            var take = FilterJobsTests.Take(20, i => 0.05f * i, new TreadmillFilter());
            string scene = System.IO.Path.Combine(SolutionUtils.defaultProjectPath, "SmartsuitDemo", "scene-1");
            // The take and its .meta file are moved together into the demo project's scene-1
            // folder, where the explorer lists them.
            foreach (var file in new[] { take.fullpath, take.MetafilePath }) System.IO.File.Move(file, System.IO.Path.Combine(scene, System.IO.Path.GetFileName(file)));

            Restart();
            Console("click Studio/Canvas/Projects/Recent/List/ProjectRow(Clone)/Open");
            Console("click Studio/Canvas/Timeline/RecorderPanel/Advanced");
            Console("click " + ProjectJobsTests.Row("scene-1") + "/Expand/Folder/OpenFolder");
            // A right click on the take's row opens the explorer menu used next.
            Console("click " + ProjectJobsTests.Row("walk") + " right");
            Console("click Studio/Canvas/ExplorerMenu/Load");
            Scene.Frames(2);
            Assert.Contains("Title = \"Treadmill\"", Console("ls Studio/Canvas/Filters/Rows"));
            RawPlayback.GoToS(1);   // frame 10: the take's hips have walked 0.5 m
            // The treadmill holds the hips at x = 0 although the take has walked them 0.5 m.
            Assert.Equal(0f, ActorsManager.I.GetPlaybackByName("S01").Bone(HumanBodyBones.Hips).position.x, 3);
            // This class has no Dispose, so the test unloads its own playback.
            RawPlayback.UnloadPlayback();
        }
    }
}
