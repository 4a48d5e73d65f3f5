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
    public class FilterJobsTests : IDisposable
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

        internal static RecInfo Take(int frames)
        {
            var take = RecordingTests.Take(frames);
            StudioSerializer_v1_2.WriteRecording(take, take.fullpath);
            return RecInfo.Load(take.fullpath);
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

        [Fact]
        public void SmoothAveragesTheHipsOverItsFrames()
        {
            var actor = LoadAndPreprocess(Take(60, i => i % 2 == 0 ? 0 : 0.2f, new SmoothFilter()));
            Assert.Equal(0.1f, HipsXAt(actor, 31), 3);   // the suit puts it at 0.2
        }

        [Fact]
        public void TakeFilterIsSavedWithItsSettingAndCurveAndUndoRestoresTheSetting()
        {
            var actor = PlaybackActor();
            var take = Take(10);
            Assert.True(RawPlayback.LoadPlayback(take));
            Scene.Frames(2);
            var treadmill = (TreadmillFilter)actor.AddFilter(manager.FilterStructs.First(s => s.type == typeof(TreadmillFilter)));
            Scene.Frames(1);
            var lockVertical = treadmill.Fields.First(f => f.info.Name == "LockVertical");
            CommandManager.Execute(new CommandFilterField(treadmill, lockVertical, true));
            CommandManager.Undo();
            Assert.False(treadmill.LockVertical);
            CommandManager.Redo();
            Assert.True(treadmill.LockVertical);
            treadmill.Weight(0.5f, 0f);
            treadmill.MarkDirty();

            Assert.True(RawPlayback.LoadPlayback(RecInfo.Load(take.fullpath)));
            Scene.Frames(2);
            var back = (TreadmillFilter)actor.GetFilterAtIndex(0);
            Assert.NotSame(treadmill, back);
            Assert.True(back.LockVertical);
            Assert.Equal(new[] { 0f, 0.5f, 1f }, back.curves[0].keys.ConvertAll(k => k.time));
            Assert.Equal(0f, back.Weight(0.5f));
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

        [Fact]
        public void JointLimitTakesTheRollOutOfTheHips()
        {
            var actor = LiveActor();
            Transform hips = actor.Actor.Bone(HumanBodyBones.Hips);
            var limit = Add<JointLimitFilter>(actor);
            var settings = (JointLimitFilter)manager.GetDummy<JointLimitFilter>();
            settings.Legs = settings.Feet = false;
            Scene.Frames(1);
            hips.rotation = Quaternion.Euler(30, 40, 10);
            Run(limit);
            Assert.True(Quaternion.Angle(Quaternion.Euler(30, 40, 0), hips.rotation) < 0.5f, hips.rotation.eulerAngles.ToString());
            UnityEngine.Object.Destroy(actor.gameObject);
        }

        [Fact]
        public void SoftStraightReadsTheResetPostureAsTheTPose()
        {
            var actor = LiveActor();
            foreach (var leaf in actor.GetComponentsInChildren<Transform>().Where(t => t.childCount == 0).ToList()) new GameObject(leaf.name + "_End").transform.SetParent(leaf, false);
            Transform hips = actor.Actor.Bone(HumanBodyBones.Hips);
            Quaternion rest = hips.rotation;
            var straight = Add<StraightFilter>(actor);
            Frame Reading(Quaternion q) => new Frame { sensors = actor.Actor.BoneOfAddr.Select(a => new MCU { addr = (byte)a, quaternion = q }).ToArray() };
            Quaternion bent = Quaternion.Euler(20, 70, -15);
            Run(straight);
            straight.OnLiveActorReset();
            for (int i = 0; i < 101; i++) straight.PAfterFrame(i * 0.01f, i, Reading(bent));
            Assert.True(Quaternion.Angle(rest, hips.rotation) < 0.5f, hips.rotation.eulerAngles.ToString());
            UnityEngine.Object.Destroy(actor.gameObject);
        }

        [Fact]
        public void SpringLagsBehindAJumpOfTheHipsAndSettles()
        {
            var actor = LiveActor();
            Transform hips = actor.Actor.Bone(HumanBodyBones.Hips);
            var spring = Add<SpringFilter>(actor);
            var settings = (SpringFilter)manager.GetDummy<SpringFilter>();
            settings._spring = 0.1f;
            settings._damping = 0.9f;
            Scene.Frames(1);
            float t = 0;
            void Hold(Vector3 at, int frames) { for (int i = 0; i < frames; i++) { hips.position = at; Feed(actor, t += 0.02f); } }
            Hold(new Vector3(0, 1, 0), 200);
            Assert.True(Vector3.Distance(new Vector3(0, 1, 0), hips.position) < 0.01f, hips.position.ToString());
            Hold(new Vector3(1, 1, 0), 1);
            Assert.InRange(hips.position.x, 0.01f, 0.9f);
            Hold(new Vector3(1, 1, 0), 200);
            Assert.True(Vector3.Distance(new Vector3(1, 1, 0), hips.position) < 0.01f, hips.position.ToString());
            UnityEngine.Object.Destroy(actor.gameObject);
        }

        [Fact]
        public void OpenVRPutsTheHandsOnTheControllers()
        {
            var actor = LiveActor();
            Transform hips = actor.Actor.Bone(HumanBodyBones.Hips);
            Vector3 left = actor.Actor.Bone(HumanBodyBones.LeftHand).position, right = actor.Actor.Bone(HumanBodyBones.RightHand).position;
            var vr = Add<OpenVRFilter>(actor);
            var moved = new Vector3(0.3f, 0.1f, -0.2f);
            VRInput.LeftController.SetPositionAndRotation(left + moved - new Vector3(-0.015f, -0.018f, -0.1f), Quaternion.identity);
            VRInput.RightController.SetPositionAndRotation(right + moved - new Vector3(0.015f, -0.018f, -0.1f), Quaternion.identity);
            Scene.Frames(1);
            Run(vr);
            Assert.True(Vector3.Distance(new Vector3(0, 1, 0) + moved, hips.position) < 1e-4f, hips.position.ToString());
            Assert.True(Vector3.Distance(left + moved, actor.Actor.Bone(HumanBodyBones.LeftHand).position) < 1e-4f);
            VRInput.LeftController.position = VRInput.RightController.position = Vector3.zero;
        }

        [Fact]
        public void WalkKeepsTheLockedFootPlanted() { LockedFootStaysPlanted<WalkFilter>(); }

        [Fact]
        public void LocomotionKeepsTheLockedFootPlanted() { LockedFootStaysPlanted<AutoWalkFilter>(); }

        // Walk locks the feet by its curves (left, right), live Locomotion the lower foot: the hips move so a locked foot keeps its place on the floor.
        void LockedFootStaysPlanted<T>() where T : Filter
        {
            var actor = LiveActor();
            actor.Actor.Bone(HumanBodyBones.RightFoot).localPosition += new Vector3(0, 0.15f, 0);
            foreach (var name in new[] { "LeftFoot", "RightFoot" }) actor.GetComponentsInChildren<Transform>().First(t => t.name == name).gameObject.AddComponent<SphereCollider>().radius = 0.05f;
            Transform foot = actor.Actor.Bone(HumanBodyBones.LeftFoot);
            var walk = Add<T>(actor);
            walk.curves[1].Clear();
            walk.curves[1].Add(new BezierFrame { time = 0, value = 0 });
            walk.curves[1].Add(new BezierFrame { time = 1, value = 0 });
            Feed(actor, 0.01f);
            Vector3 planted = foot.position;
            foot.localPosition += new Vector3(0, 0, 0.2f);
            Feed(actor, 0.02f);
            Assert.True(Vector3.Distance(Vector3.Scale(planted, new Vector3(1, 0, 1)), Vector3.Scale(foot.position, new Vector3(1, 0, 1))) < 1e-3f, foot.position.ToString("F4"));
            UnityEngine.Object.Destroy(actor.gameObject);
        }

        [Fact]
        public void BodySmoothAveragesTheHipsOverItsHipFrames()
        {
            var actor = LoadAndPreprocess(Take(40, i => i % 2 == 0 ? 0 : 0.2f, new ikSmoothFilter()));
            Assert.Equal(0.2f * 8 / 17, HipsXAt(actor, 20), 3);   // 17 frames about it, 8 of them at 0.2
        }

        [Fact]
        public void MasterExampleHoldsTheHipsWhereTheLeftFootWasPlanted()
        {
            var actor = LoadAndPreprocess(Take(10, i => 0.1f * i, new MasterExampleFilter()));
            for (int frame = 0; frame < 6; frame++) Assert.Equal(0f, HipsXAt(actor, frame), 3);   // the take walks 0.1 a frame
        }

        [Fact]
        public void MotionGraphDrawsEachSensorsFieldAndTheLeftLegsStep()
        {
            float[] field = { 0, 0.6f, 0.8f, 1f };   // x times y of the field of sensors 0 to 3
            var actor = LoadAndPreprocess(Take(10, i => 0, new MotionGraphFilter(), (i, s) => new[] { 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, 1f, s < 4 ? field[s] : 0, -1f }));
            var graph = (MotionGraphFilter)actor.GetFilterAtIndex(0);
            // Sensors 0 to 3 by their field, then the left leg (1 to 3 rising over 0.5: a step) and the right.
            Assert.Equal(new[] { 2.5f, 1.6f, 1.3f, 1f, 1f, 0f }, new uint[] { 0, 1, 2, 3, 20, 21 }.Select(c => (float)Math.Round(graph.GetColumnHeight(c, 0.5f), 3)));
        }

        // Stands for a take whose left foot steps down half way: lowers it before the filters run.
        class LeftStep : MonoBehaviour, IFilterBeforeGizmo
        {
            public void Do(Filter filter) { if (filter.FilteredActor.Timestamp > 0.45f) filter.Animator.GetBoneTransform(HumanBodyBones.LeftFoot).position += Vector3.down * 0.01f; }
            public void OnLoop(Filter filter) { }
            public void Dispose() { }
        }

        [Fact]
        public void SlaveExampleBakesTheWeightToOneWhereTheLeftFootIsLower()
        {
            var actor = LoadAndPreprocess(Take(10, i => 0, new SlaveExampleFilter()), a => a.gameObject.AddComponent<LeftStep>());
            var keys = ((SlaveExampleFilter)actor.GetFilterAtIndex(0)).curves[0].keys;
            // Frame 5 (of 0 to 9) is the first with the left foot lower: keyed 0 just before it and 1 at it.
            Assert.Equal(new[] { (0f, 0f), (0.546f, 0f), (0.556f, 1f), (1f, 0f) }, keys.ConvertAll(k => ((float)Math.Round(k.time, 3), k.value)));
        }

        [Fact]
        public void ToeBendPointsATipBelowTheFloorAtTheFloor()
        {
            var actor = LiveActor();
            Transform left = actor.Actor.Bone(HumanBodyBones.LeftToes), right = actor.Actor.Bone(HumanBodyBones.RightToes);
            foreach (var (toe, height) in new[] { (left, 0.02f), (right, 0.1f) })
            {
                toe.SetPositionAndRotation(new Vector3(toe.position.x, height, 0.1f), Quaternion.Euler(-30, 0, 0));   // tip 5 cm forward and down
                new GameObject("Tip").transform.SetParent(toe, false);
                toe.GetChild(0).localPosition = new Vector3(0, -0.05f, 0);
            }
            var toes = Add<ToeFilter>(actor);
            Run(toes);
            Vector3 tip = left.GetChild(0).position - left.position;
            Assert.True(Vector3.Angle(new Vector3(0, -0.02f, 0.05f * 0.5f), tip) < 0.1f, tip.ToString("F4"));   // toward the floor under the tip
            Assert.True(Quaternion.Angle(Quaternion.Euler(-30, 0, 0), right.rotation) < 0.1f, right.rotation.eulerAngles.ToString());
            UnityEngine.Object.Destroy(actor.gameObject);
        }

        [Fact]
        public void TreadmillPinsTheHipsOverTheAnchor()
        {
            var actor = LiveActor();
            Transform hips = actor.Actor.Bone(HumanBodyBones.Hips);
            hips.name = "JalvorixGuy_Hips";
            var treadmill = Add<TreadmillFilter>(actor);
            hips.position = new Vector3(0.5f, 1.2f, 0.3f);
            Run(treadmill);
            Assert.Equal(new Vector3(0, 1.2f, 0), hips.position);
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

        // The lines run in one frame, as keys held together.
        static string Console(params string[] lines)
        {
            var output = new System.IO.StringWriter();
            var console = System.Console.Out;
            System.Console.SetOut(output);
            try { foreach (var line in lines) EngineLoop.Command(line); Scene.Frames(1); }
            finally { System.Console.SetOut(console); }
            return output.ToString();
        }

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
            Console("key LeftControl", "key Z");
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
        public void UndoOfACurveKeyRestoresTheCurveAndRedoKeysItAgain()
        {
            var limit = AddJointLimit();
            KeyTheMiddleToZero();
            Assert.Equal(new[] { 0f, 0.5f, 1f }, limit.curves[0].keys.ConvertAll(k => k.time));
            Console("key LeftControl", "key Z");
            Assert.Equal(1f, limit.Weight(0.5f), 3);
            Console("key LeftControl", "key Z");
            Assert.Equal(new[] { 0f, 1f }, limit.curves[0].keys.ConvertAll(k => k.time));
            Console("key LeftControl", "key LeftShift", "key Z");
            Console("key LeftControl", "key LeftShift", "key Z");
            Assert.Equal(0f, limit.Weight(0.5f), 3);
        }
    }
}
