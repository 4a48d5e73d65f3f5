using System;
using System.Linq;
using System.Reflection;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Data.Persisted;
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
            PlayerPrefs.DeleteKey("defaultLiveFilters");
            Studio();
        }

        // The studio's stores (default live filters in PlayerPrefs, take .meta files) and its live filters manager.
        void Studio()
        {
            studio = new GameObject("Studio");
            studio.SetActive(false);
            var live = ScriptableObject.CreateInstance<StoreDefaultLiveFilters>();
            live.persistor = ScriptableObject.CreateInstance<SourcePersistorDefaultFiltersJSon>();
            live.defaultLiveFilters = ScriptableObject.CreateInstance<FiltersStaticList>();
            var meta = ScriptableObject.CreateInstance<StoreRecMetaFile>();
            meta.persistor = ScriptableObject.CreateInstance<SourcePersistorMetaFileBinary>();
            studio.AddComponent<Jalvorix.Smartsuit.Networking.Studio.SmartsuitStudioReceiver>();
            new GameObject("Camera", typeof(Camera), typeof(JalvorixEditor.CameraNavigation)).transform.SetParent(studio.transform);
            studio.AddComponent<StudioEngine>();
            studio.AddComponent<IOWarehouseSetup>();
            var warehouse = studio.AddComponent<StoreWarehouse>();
            typeof(StoreWarehouse).GetField("stores", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(warehouse, new SourceStore[] { live, meta });
            studio.AddComponent<Jalvorix.Arrow>();
            manager = studio.AddComponent<LiveFiltersManager>();
            manager.filterSource = ScriptableObject.CreateInstance<FilterData>();
            foreach (var s in manager.filterSource.Data.Where(s => !typeof(Filter).IsAssignableFrom(s.type))) manager.filterSource.Remove(s);
            studio.SetActive(true);
            Scene.Frames(1);
        }

        public void Dispose()
        {
            if (RawPlayback.currentRecording != null) RawPlayback.UnloadPlayback();
            CommandManager.Clear();
            foreach (var actor in UnityEngine.Object.FindObjectsOfType<FilteredActor>()) UnityEngine.Object.Destroy(actor.gameObject);
            UnityEngine.Object.Destroy(studio);
            Scene.Frames(1);
        }

        static FilteredActor LiveActor()
        {
            var rig = LiveSuitTests.Rig();
            rig.AddComponent<SmartsuitStudioActor>();
            var actor = rig.AddComponent<FilteredActor>();
            Scene.Frames(1);
            return actor;
        }

        // A playback actor for the take's suit S01.
        static FilteredActor PlaybackActor()
        {
            var rig = LiveSuitTests.Rig();
            rig.SetActive(false);
            var suit = rig.AddComponent<SmartsuitStudioActor>();
            suit.isPlayback = true;
            suit.autoSelect = false;
            suit.HubID = "S01";
            suit.isRecording = new BoolReference();
            var playback = rig.AddComponent<RawPlayback>();
            playback.isRecording = new BoolReference();
            playback.activeRecording = new RecInfoReference();
            playback.playbackSpeed = new FloatReference { constantValue = 1 };
            var actor = rig.AddComponent<FilteredActor>();
            actor.playbackSpeed = playback.playbackSpeed;
            actor.activeRecording = playback.activeRecording;
            actor.OnPrepareForPreprocess = ScriptableObject.CreateInstance<StudioEvent>();
            actor.OnPreprocessDone = ScriptableObject.CreateInstance<StudioEvent>();
            rig.SetActive(true);
            Scene.Frames(1);
            return actor;
        }

        // A take of suit S01 whose hips sensor walks along x as the function says (or each sensor reads, by frame and
        // index, the acceleration, quaternion, gyro and magnetometer given); the filter, if any, is saved in its .meta.
        internal static RecInfo Take(int frames, Func<int, float> hipsX, Filter saved = null, Func<int, int, float[]> reading = null)
        {
            var dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "studio-filters-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(dir);
            var take = RecInfo.Create(dir, "walk");
            var suit = new SSRInfo() { suitname = "S01", bodyModel = BodyModel.Default() };
            int[] addresses = { 160, 1, 129, 2, 130, 3, 131, 161, 162, 163, 64, 33, 97, 34, 98, 35, 99, 36, 100 };
            for (int i = 0; i < frames; i++)
            {
                var raw = new System.IO.MemoryStream();
                var w = new System.IO.BinaryWriter(raw);
                w.Write(new byte[] { (byte)'S', (byte)'0', (byte)'1', 0x18 });
                for (int s = 0; s < addresses.Length; s++)
                {
                    w.Write(new byte[] { (byte)addresses[s], 1, 2, 3 });
                    foreach (var f in reading?.Invoke(i, s) ?? new[] { 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, addresses[s] == 160 ? -hipsX(i) : 0, 0f, -1f }) w.Write(f);
                    w.Write(0u);
                }
                suit.AddRaw(raw.ToArray());
                suit.AddS(i * 0.1f);
                suit.AddHipPosition(new Vector3(hipsX(i), 1, 0));
                suit.AddVRs(new SSRInfo.VRTransform());
            }
            suit.AddT(0);
            take.AddInfo(suit);
            StudioSerializer_v1_2.WriteRecording(take, take.fullpath);
            if (saved == null) return take;
            saved.actorName = "S01";
            var meta = new RecMetaFile();
            meta.filters.Add(saved);
            StoreWarehouse.Get<StoreRecMetaFile>().Save(take.MetafilePath, meta);
            return RecInfo.Load(take.fullpath);
        }

        // Loads the take the way the studio does: its playback actor takes the filters from the .meta and the preprocessor runs them.
        static FilteredActor LoadAndPreprocess(RecInfo take, Action<FilteredActor> pose = null)
        {
            var actor = PlaybackActor();
            pose?.Invoke(actor);
            var actors = new GameObject("Actors");
            actors.SetActive(false);
            ActorsManager.I = actors.AddComponent<ActorsManager>();
            ActorsManager.I.playbackActors.Add(actor.Actor);
            var preprocessor = new GameObject("Preprocessor").AddComponent<FilteredActorPreprocessor>();
            preprocessor.playbacks = ScriptableObject.CreateInstance<DataSourceActors>();
            preprocessor.playbacks.Add(new SmartsuitStudioActorValuable { hubID = "S01" });
            Scene.Frames(1);
            Assert.True(RawPlayback.LoadPlayback(take));
            Assert.True(preprocessor.Preprocessing);
            Scene.Until(() => !preprocessor.Preprocessing, 20);
            Assert.True(RawPlayback.PlayingS);
            RawPlayback.PauseS();
            UnityEngine.Object.Destroy(preprocessor.gameObject);
            UnityEngine.Object.Destroy(actors);
            return actor;
        }

        static float HipsXAt(FilteredActor actor, int frame)
        {
            RawPlayback.GoToS(frame * 0.1f);
            return actor.Actor.Bone(HumanBodyBones.Hips).position.x;
        }

        [Fact]
        public void PreprocessorRunsTheFiltersOverTheWholeTakeAndDriftFixMovesItsEnds()
        {
            var actor = LoadAndPreprocess(Take(50, i => 0.02f * i, new DriftFilter()));
            var drift = (DriftFilter)actor.GetFilterAtIndex(0);
            Assert.True(drift.valuesSet);
            Assert.Equal(0f, drift.userStartPosition.x, 3);
            Assert.Equal(0.98f, drift.userEndPosition.x, 3);
            drift.userStartPosition += Vector3.right;
            drift.userEndPosition += Vector3.right;
            Assert.Equal(1f, HipsXAt(actor, 0), 3);
            Assert.Equal(1.5f, HipsXAt(actor, 25), 3);
            Assert.Equal(1.98f, HipsXAt(actor, 49), 3);
        }

        // Live filters take their settings from the manager's dummy of their type, as the live panel edits it.
        T Add<T>(FilteredActor actor) where T : Filter
        {
            if (!manager.GetDummy<T>()) manager.dummyLiveFilters.Add(Activator.CreateInstance<T>());
            var filter = (T)actor.AddFilter(new FilterStruct { type = typeof(T), Setup = (FilterClass)typeof(T).GetCustomAttributes(typeof(FilterClass), true)[0] });
            Scene.Frames(1);
            return filter;
        }

        static void Run(Filter filter, int frame = 0) { filter.PAfterFrame(frame * 0.1f, frame, new Frame()); }

        // One frame from the suit through the actor's filter chain.
        static void Feed(FilteredActor actor, float timestamp, Frame frame = default(Frame))
        {
            frame.timestamp = timestamp;
            typeof(FilteredActor).GetMethod("FrameReceived", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(actor, new object[] { frame });
        }

        [Fact]
        public void LiveFilterPosesTheLiveActorAndStaysEnabledAfterARestart()
        {
            int treadmill = Array.FindIndex(manager.FilterStructs, s => s.type == typeof(TreadmillFilter));
            var actor = LiveActor();
            Transform hips = actor.Actor.Bone(HumanBodyBones.Hips);
            hips.name = "JalvorixGuy_Hips";
            manager.EnableFilter(treadmill);
            Scene.Frames(1);
            hips.position = new Vector3(0.5f, 1.2f, 0.3f);
            Feed(actor, 0.01f);
            Assert.Equal(new Vector3(0, 1.2f, 0), hips.position);
            UnityEngine.Object.Destroy(actor.gameObject);
            UnityEngine.Object.Destroy(studio);
            Scene.Frames(1);

            typeof(PlayerPrefs).GetField("prefs", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Studio();
            Assert.True(manager.IsFilterEnabled(treadmill));
            actor = LiveActor();
            hips = actor.Actor.Bone(HumanBodyBones.Hips);
            hips.name = "JalvorixGuy_Hips";
            hips.position = new Vector3(-0.4f, 1.1f, 0.2f);
            Feed(actor, 0.01f);
            Assert.Equal(new Vector3(0, 1.1f, 0), hips.position);
            manager.DisableFilter(treadmill);
            hips.position = new Vector3(-0.4f, 1.1f, 0.2f);
            Feed(actor, 0.02f);
            Assert.Equal(new Vector3(-0.4f, 1.1f, 0.2f), hips.position);
            UnityEngine.Object.Destroy(actor.gameObject);
        }
    }

    // The playback filter rack from the start, through the console, with a take of suit S01 loaded.
    public class FilterPanelJobsTests : IDisposable
    {
        const string Rack = "Studio/Canvas/Filters", Row = Rack + "/Rows/FilterRow(Clone)", Curve = Row + "/Timelines/Timeline(Clone)";
        const string Field = Curve + "/SettingsPanel/FilterPanel/Fields/Float(Clone)", Speed = Field + "/Input";
        readonly RecInfo take;

        public FilterPanelJobsTests()
        {
            Scene.Frames(0);
            StudioStart.CreateScene();
            Scene.Frames(1);
            SolutionSettingsManager.SetBool(SolutionSettingsManager.Setting.studio_advanced_playback, true);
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
            Assert.True(RawPlayback.LoadPlayback(RecInfo.Load(take.fullpath)));
            Scene.Frames(2);
        }

        static string Console(string line) => PanelJobsTests.Console(line);

        static FilteredActor Actor { get { return ActorsManager.I.GetPlaybackByName("S01").GetComponent<FilteredActor>(); } }

        static JointLimitFilter AddJointLimit()
        {
            int index = Array.FindIndex(DataSourceManager.I.sources.filters.Data, s => s.type == typeof(JointLimitFilter));
            Console("click " + Rack + "/Add");
            Console("click \"" + Rack + "/Add/Dropdown List/Item " + index + ": Joint Limit/Switch\"");
            Scene.Frames(1);
            Assert.Contains("Title = \"Joint Limit\"", Console("ls " + Row));
            return (JointLimitFilter)Actor.GetFilterAtIndex(0);
        }

        // A key at the middle of the take, set to 0 with the 0 key.
        static void KeyTheMiddleToZero()
        {
            RawPlayback.GoToS(RawPlayback.currentRecording.Duration / 2);
            Console("click " + Curve + "/Right/AddKey");
            Console("key Alpha0");
        }

        [Fact]
        public void AFilterAddedSetAndKeyedInTheRackIsSavedWithTheTakeAndRemoved()
        {
            var limit = AddJointLimit();
            Console("click " + Curve + "/Left/Settings");
            Console("type \"" + Speed + "\" 2.5");
            Console("type \"" + Speed + "\" 3");
            Assert.Equal(3f, limit.adaptSpeed);
            Console("key LeftControl Z");
            Assert.Equal(2.5f, limit.adaptSpeed);
            Assert.Contains("Input = \"2.5\"", Console("ls \"" + Field + "\""));
            KeyTheMiddleToZero();
            Assert.Equal(0f, limit.Weight(0.5f), 3);

            Load();
            limit = (JointLimitFilter)Actor.GetFilterAtIndex(0);
            Assert.Equal(2.5f, limit.adaptSpeed);
            Assert.Equal(0f, limit.Weight(0.5f), 3);
            Console("click " + Curve + "/Left/Settings");
            Assert.Contains("Input = \"2.5\"", Console("ls \"" + Field + "\""));

            Console("click " + Curve + "/Left/Remove");
            Assert.DoesNotContain("FilterRow(Clone)", Console("ls " + Rack + "/Rows"));
            Load();
            Assert.DoesNotContain("FilterRow(Clone)", Console("ls " + Rack + "/Rows"));
            Assert.False(Actor.HasFilter(typeof(JointLimitFilter)));
        }

        [Fact]
        public void ALiveFilterSwitchedOnInTheListIsSetThereAndStaysOnAfterARestart()
        {
            int index = Array.FindIndex(DataSourceManager.I.sources.filters.Data, s => s.type == typeof(TreadmillFilter));
            string item = "Studio/Canvas/LiveFilters/Dropdown List/Item " + index + ": Treadmill";
            Console("click Studio/Canvas/LiveFilters");
            Assert.DoesNotContain("Joint Limit", Console("ls Studio/Canvas/LiveFilters").Split('\n').Where(l => !l.Contains("(inactive)")));
            Console("click \"" + item + "/Switch\"");
            Assert.True(LiveFiltersManager.I.IsFilterEnabled(index));
            Console("click \"" + item + "/Settings\"");
            Console("click \"" + item + "/SettingsPanel/FilterPanel/Fields/Bool(Clone)/Toggle\"");
            Assert.True(((TreadmillFilter)LiveFiltersManager.I.GetDummy(index)).LockVertical);

            Scene.Clear();
            StudioStart.CreateScene();
            Scene.Frames(1);
            Console("click Studio/Canvas/LiveFilters");
            Assert.Contains("Switch = on", Console("ls \"" + item + "\""));
            Console("click \"" + item + "/Switch\"");
            Assert.False(LiveFiltersManager.I.IsFilterEnabled(index));
        }

        [Fact]
        public void UndoOfACurveKeyRestoresTheCurveAndRedoKeysItAgain()
        {
            var limit = AddJointLimit();
            KeyTheMiddleToZero();
            Assert.Equal(new[] { 0f, 0.5f, 1f }, limit.curves[0].keys.ConvertAll(k => k.time));
            Console("key LeftControl Z");
            Assert.Equal(1f, limit.Weight(0.5f), 3);
            Console("key LeftControl Z");
            Assert.Equal(new[] { 0f, 1f }, limit.curves[0].keys.ConvertAll(k => k.time));
            Console("key LeftControl LeftShift Z");
            Console("key LeftControl LeftShift Z");
            Assert.Equal(0f, limit.Weight(0.5f), 3);
        }
    }
}
