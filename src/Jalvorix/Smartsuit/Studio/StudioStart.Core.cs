/*
 * Assembles the studio at runtime. CreateCore first creates each shared variable and event as an
 * in-memory ScriptableObject kept in the static fields. It then builds the stores, projects,
 * database, filters, data sources, camera rig, recorder, actors and hub, in that order, as
 * children of the studio object. Components are added through Add, which fills their fields while
 * the object is inactive; Assign reaches private serialized fields by reflection, and Ref wraps a
 * shared variable in a fresh reference. The fields are created before any Add, so every fill sees
 * them set; only networkConfig is made later, by CreateHub just before its own Add.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UniOSC;
using Jalvorix.Studio;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Smartsuit.Usb;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The scene's core: stores, projects, actors, recording, playback, filters, camera, hub, REST and
    /// forwarding. The shared assets are created once here and kept in these fields for every area.
    /// </summary>
    public static partial class StudioStart
    {
        public static SolutionVariable selectedSolution;
        public static ProjectFileVariable currentProjectFile;
        public static StudioSettingsVariable studioSettings;
        public static StringVariable selectedDirectory, selectedFile;
        public static BoolVariable isRecording;
        public static RecInfoVariable activeRecording;
        public static FloatVariable playbackSpeed;
        public static StudioEvent recordingStarted, recordingFinished;
        public static StudioEventRecording onFlush;
        public static WifiPresets wifiPresets;
        public static NetworkConfigVariable networkConfig;

        /// <summary>
        /// Created in memory only, never saved as an asset; the name is the only thing set.
        /// </summary>
        static T Asset<T>(string name) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// Each call gives a new reference object, but all of them read and write the one variable
        /// passed in, so components built from the same field share its value.
        /// </summary>
        static R Ref<R, T, V>(V variable) where R : VariableReference<T, V>, new() where V : Variable<T>
        {
            return new R { useConstant = false, variable = variable };
        }

        // References to the open project and its project file, as the scene's fields hold them.
        static SolutionReference CurrentSolution() { return Ref<SolutionReference, Solution, SolutionVariable>(selectedSolution); }
        static ProjectFileReference CurrentProjectFile() { return Ref<ProjectFileReference, ProjectFile, ProjectFileVariable>(currentProjectFile); }

        // A private [SerializeField] field, as the scene fills it.
        static void Assign(object component, string field, object value)
        {
            // Throws a NullReferenceException when the runtime type declares no such field, as a
            // misspelled name would; private fields declared on a base class are not found this
            // way.
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(component, value);
        }

        // Added to an inactive object, filled, then woken: Awake sees the fields as the scene gives them.
        static T Add<T>(string name, System.Action<T> fill) where T : Component
        {
            // Child parents under core, so CreateCore must set core before the first Add.
            var go = Child(name);
            go.SetActive(false);
            var c = go.AddComponent<T>();
            fill(c);
            go.SetActive(true);
            return c;
        }

        /// <summary>
        /// The studio object's transform; until CreateCore sets it, Child would put objects at the
        /// scene root.
        /// </summary>
        static Transform core;

        static GameObject Child(string name)
        {
            var go = new GameObject(name);
            // With worldPositionStays false, the new object's local position stays at zero under
            // core.
            go.transform.SetParent(core, false);
            return go;
        }

        static void CreateCore(GameObject studio)
        {
            // Set first: every Child and Add below hangs its object here.
            core = studio.transform;
            selectedSolution = Asset<SolutionVariable>("selectedSolution");
            currentProjectFile = Asset<ProjectFileVariable>("currentProjectFile");
            studioSettings = Asset<StudioSettingsVariable>("studioSettings");
            studioSettings.Value = new StudioSettings();
            selectedDirectory = Asset<StringVariable>("selectedDirectory");
            selectedFile = Asset<StringVariable>("selectedFile");
            isRecording = Asset<BoolVariable>("isRecording");
            activeRecording = Asset<RecInfoVariable>("activeRecording");
            playbackSpeed = Asset<FloatVariable>("playbackSpeed");
            // playbackSpeed starts at 1, not at the float default of 0.
            playbackSpeed.Value = 1f;
            recordingStarted = Asset<StudioEvent>("recordingStarted");
            recordingFinished = Asset<StudioEvent>("recordingFinished");
            onFlush = Asset<StudioEventRecording>("OnFlush");
            wifiPresets = Asset<WifiPresets>("wifiPresets");

            Child("IOWarehouse").AddComponent<IOWarehouseSetup>();
            CreateStores();
            CreateProjects();
            CreateDatabase();
            // One FilterData asset is shared by the live filters manager and the data sources.
            var filters = Asset<FilterData>("filters");
            Add<LiveFiltersManager>("LiveFilters", m => m.filterSource = filters);
            CreateDataSources(filters);
            studio.AddComponent<WiFiLocalizationNotification>();
            // The camera's rig follows the actors' centre along the floor while T is on; the camera in it
            // mirrors the view (Backspace) and pulls the fog to the actors.
            var rig = Child("CameraRig");
            rig.AddComponent<CameraFollow>().toFollow = Child("ActorsCenter").AddComponent<FollowActorsCenter>().transform;
            var camera = Child("Main Camera");
            // Parented under the rig so the rig's following carries the camera; the position set
            // next is in world space.
            camera.transform.SetParent(rig.transform);
            // The MainCamera tag is what Camera.main looks up.
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 1.2f, -4f);
            camera.AddComponent<Camera>();
            camera.AddComponent<JalvorixEditor.CameraNavigation>();
            camera.AddComponent<fogPull>();
            camera.AddComponent<mirrorToggle>();
            // The recorder and actors come after the shared assets they reference; the hub comes
            // last and creates networkConfig itself.
            CreateRecorder();
            CreateActors();
            CreateHub();
            studio.AddComponent<RemoteControl>();
            studio.AddComponent<SmartsuitUDPForward>();
        }

        static void CreateStores()
        {
            var metaFiles = Asset<StoreRecMetaFile>("StoreRecMetaFile");
            // The meta-file store is also handed to the solution persistor below.
            metaFiles.persistor = Asset<SourcePersistorMetaFileBinary>("metaFilePersistor");
            var bodies = Asset<StoreBodyModel>("StoreBodyModel");
            bodies.persistor = Asset<SourcePersistorBodyModelBinary>("bodyModelPersistor");
            bodies.profiles = Asset<DataSourceBodyProfiles>("profiles");
            bodies.OnStoreProfile = Asset<StudioEventBodyModel>("OnStoreProfile");
            bodies.OnNewProfile = Asset<StudioEventBodyModel>("OnNewProfile");
            bodies.OnDeleteProfile = Asset<StudioEventBodyModel>("OnDeleteProfile");
            var filters = Asset<StoreDefaultLiveFilters>("StoreDefaultLiveFilters");
            filters.persistor = Asset<SourcePersistorDefaultFiltersJSon>("defaultFiltersPersistor");
            filters.defaultLiveFilters = Asset<FiltersStaticList>("defaultLiveFilters");
            var solutions = Asset<StoreSolution>("StoreSolution");
            var solutionPersistor = Asset<SourcePersistorSolutionBinary>("solutionPersistor");
            solutionPersistor.metaFileStore = metaFiles;
            solutions.persistor = solutionPersistor;
            // The store's settings are the same studioSettings variable the project manager gets,
            // so the recent-projects list reads the solutions kept there.
            solutions.settings = studioSettings;
            solutions.OnSolutionCreated = Asset<StudioEventSolution>("OnSolutionCreated");
            var projects = Asset<StoreSolutionProject>("StoreSolutionProject");
            projects.persistor = Asset<SourcePersistorProjectFileBinary>("projectFilePersistor");
            projects.OnStoreProjectFile = Asset<StudioEventSolutionProject>("OnStoreProjectFile");
            var wifi = Asset<StoreWiFiPresets>("StoreWiFiPresets");
            wifi.persistor = Asset<SourcePersistorWiFiPresetsJSon>("wifiPresetsPersistor");
            // The warehouse's private stores array holds these six, in this order.
            Add<StoreWarehouse>("Stores", w => Assign(w, "stores", new SourceStore[] { metaFiles, bodies, filters, solutions, projects, wifi }));
        }

        static void CreateProjects()
        {
            Add<SolutionManager>("Projects", m =>
            {
                // selectedSolution is set directly; the rest are private fields reached through
                // Assign.
                m.selectedSolution = CurrentSolution();
                Assign(m, "currentProjectFile", CurrentProjectFile());
                Assign(m, "studioSettings", studioSettings);
                Assign(m, "wifiPresets", wifiPresets);
                Assign(m, "selectedDirectory", selectedDirectory);
                Assign(m, "selectedFile", selectedFile);
                Assign(m, "OnNewSolution", Asset<StudioEventSolution>("OnNewSolution"));
                Assign(m, "OnDeleteSolution", Asset<StudioEventSolution>("OnDeleteSolution"));
                Assign(m, "OnSelectSolution", Asset<StudioEventSolution>("OnSelectSolution"));
            });
        }

        // The project database: a project opened for the first time is read into projects.db.
        static void CreateDatabase()
        {
            var db = Asset<SQLiteHelper>("database");
            Add<DatabaseBehaviour>("Database", d =>
            {
                // fill runs after AddComponent, so the ProjectInitializer must already be on the
                // object; otherwise init is null and the next line throws.
                var init = d.GetComponent<ProjectInitializer>();
                // Both components get the same helper, and below the same two reference objects.
                d.databaseHelper = init.databaseHelper = db;
                d.solution = init.solution = CurrentSolution();
                d.projectFile = init.project = CurrentProjectFile();
            });
        }

        // The geo data sets, loaded from StreamingAssets/Studio/Geo as the scene's assets would be.
        static void CreateDataSources(FilterData filters)
        {
            // The files are read synchronously at start; a missing file throws and stops the rest
            // of CreateCore.
            string dir = System.IO.Path.Combine(Application.streamingAssetsPath, "Studio", "Geo");
            // One TextAsset of the cities file feeds both the countries data and the cities data.
            var csv = new TextAsset(System.IO.File.ReadAllText(System.IO.Path.Combine(dir, "cities.csv")));
            // The countries data is built before the Add because the cities data is given it.
            var countries = ScriptableObject.CreateInstance<StudioGeoCountriesData>(c => { c.rawDataCSV = csv; c.Init(); });
            Add<DataSourceManager>("DataSources", m => m.sources = new DataSource
            {
                countries = countries,
                cities = ScriptableObject.CreateInstance<StudioGeoCitiesData>(c => { c.countries = countries; c.rawDataCSV = csv; c.Init(); }),
                mags = ScriptableObject.CreateInstance<StudioMagsData>(m => { m.rawData = new TextAsset(System.IO.File.ReadAllText(System.IO.Path.Combine(dir, "mags.txt"))); m.Init(); }),
                filters = filters,
                playbacks = Asset<DataSourcePlaybackActors>("playbacks"),
            });
        }

        static void CreateRecorder()
        {
            Add<SuitDataRecorder>("Recorder", r =>
            {
                // Each recorder reference wraps a shared variable, so the actors and panels built
                // from the same fields see its recording state.
                r.selectedDirectory = Ref<StringReference, string, StringVariable>(selectedDirectory);
                r.isRecording = Ref<BoolReference, bool, BoolVariable>(isRecording);
                Assign(r, "activeRecording", Ref<RecInfoReference, RecInfo, RecInfoVariable>(activeRecording));
                r.recordingStartedEvent = recordingStarted;
                r.recordingFinishedEvent = recordingFinished;
                r.OnFlush = onFlush;
                r.recKC = KeyCode.R;
            });
        }

        // The actor prefab: a blank humanoid rig of a 1.8 m human with the actor components, kept
        // under an inactive holder as a prefab asset is; ActorsManager clones it into its pools.
        static GameObject ActorTemplate()
        {
            var holder = Child("Prefabs");
            holder.SetActive(false);
            var root = Rig("Actor", holder.transform);
            var actor = root.AddComponent<SmartsuitStudioActor>();
            // Set on the template, so every pooled clone carries a reference to the same recording
            // variable.
            actor.isRecording = Ref<BoolReference, bool, BoolVariable>(isRecording);
            root.AddComponent<SmartsuitLocalization>().UseForPlayback = false;
            var filtered = root.AddComponent<FilteredActor>();
            filtered.activeRecording = Ref<RecInfoReference, RecInfo, RecInfoVariable>(activeRecording);
            filtered.playbackSpeed = Ref<FloatReference, float, FloatVariable>(playbackSpeed);
            filtered.OnPrepareForPreprocess = Asset<StudioEvent>("OnPrepareForPreprocess");
            filtered.OnPreprocessDone = Asset<StudioEvent>("OnPreprocessDone");
            var playback = root.AddComponent<RawPlayback>();
            // RawPlayback gets the very same reference objects as the actor and FilteredActor, not
            // new ones built from the variables.
            playback.isRecording = actor.isRecording;
            playback.activeRecording = filtered.activeRecording;
            playback.playbackSpeed = filtered.playbackSpeed;
            root.AddComponent<RecorderActor>();
            root.AddComponent<SmartsuitScale>();
            root.AddComponent<ScaleAvatar>();
            var clone = root.AddComponent<CloneActor>();
            clone.currentSolution = CurrentSolution();
            clone.currentProjectFile = CurrentProjectFile();
            var osc = root.AddComponent<SmartSuitOscForward>();
            // OSCForward is fetched, not added, so it must already be on the root when this runs;
            // otherwise oscforward is null and the next line throws.
            osc.oscforward = root.GetComponent<OSCForward>();
            osc.oscforward.oscOutAddress = "/jalvorix-udoo1/sensor";
            // Runs last, since ActorTools reads the SmartsuitStudioActor added above.
            ActorTools(root);
            return root;
        }

        // The rig: an Animator, a skinned body and the bones. The hips carry the model's prefix, as the filters
        // find them (JalvorixGuy_Hips); the head, hands and toes end in an end bone; a foot is turned as the
        // suit's T-pose has it (its -y forward to the toes, -z up, as the foot filters read it) and has the
        // collider that they read.
        internal static GameObject Rig(string name, Transform parent)
        {
            var root = new GameObject(name);
            root.transform.SetParent(parent);
            root.AddComponent<Animator>();
            new GameObject("Body", typeof(SkinnedMeshRenderer)).transform.SetParent(root.transform);
            // Each bone names a parent listed before it, because the lookup below searches only
            // the transforms made so far. The heights stack, so the head sits at 1 + 0.1 + 0.2 +
            // 0.25 + 0.1 = 1.65 m and its end bone at 1.85 m.
            var bones = new List<(string name, string parent, Vector3 at)> {
                ("JalvorixGuy_Hips", null, new Vector3(0, 1f, 0)), ("Spine", "JalvorixGuy_Hips", new Vector3(0, 0.1f, 0)), ("Chest", "Spine", new Vector3(0, 0.2f, 0)),
                ("Neck", "Chest", new Vector3(0, 0.25f, 0)), ("Head", "Neck", new Vector3(0, 0.1f, 0)), ("HeadEnd", "Head", new Vector3(0, 0.2f, 0)) };
            // Left takes x = -1 and Right x = +1, so the arms and legs mirror across the centre:
            // the left upper leg sits 0.1 m left of the hips.
            foreach (var (side, x) in new[] { ("Left", -1f), ("Right", 1f) })
                bones.AddRange(new[] {
                    (side + "Shoulder", "Chest", new Vector3(x * 0.05f, 0.2f, 0)), (side + "UpperArm", side + "Shoulder", new Vector3(x * 0.12f, 0, 0)),
                    (side + "LowerArm", side + "UpperArm", new Vector3(x * 0.28f, 0, 0)), (side + "Hand", side + "LowerArm", new Vector3(x * 0.25f, 0, 0)),
                    (side + "HandEnd", side + "Hand", new Vector3(x * 0.18f, 0, 0)),
                    (side + "UpperLeg", "JalvorixGuy_Hips", new Vector3(x * 0.1f, 0, 0)), (side + "LowerLeg", side + "UpperLeg", new Vector3(0, -0.45f, 0)),
                    (side + "Foot", side + "LowerLeg", new Vector3(0, -0.45f, 0)), (side + "Toes", side + "Foot", new Vector3(0, -0.15f, 0.08f)),
                    (side + "ToesEnd", side + "Toes", new Vector3(0, -0.05f, 0)), (side + "Heel", side + "Foot", new Vector3(0, 0.05f, 0.09f)) });
            foreach (var bone in bones)
            {
                var t = new GameObject(bone.name).transform;
                // Inactive children are included because the template's holder is inactive; a
                // parent name not yet made gives null, which SetParent takes as the scene root.
                t.SetParent(bone.parent == null ? root.transform : System.Array.Find(root.GetComponentsInChildren<Transform>(true), b => b.name == bone.parent));
                t.localPosition = bone.at;
                // Only LeftFoot and RightFoot pass; toes, heels and end bones keep the rotation of
                // their parent.
                if (!bone.name.EndsWith("Foot")) continue;
                // The heel and toes are children of this turned foot, so their offsets are in its
                // frame: the toes' -0.15 on y runs forward to the toes.
                t.localRotation = Quaternion.Euler(90, 180, 0);
                // The sole box is longest on local y, the axis that runs toward the toes after the
                // turn; it is 0.3 m long and centred 0.05 m along -y.
                var sole = t.gameObject.AddComponent<BoxCollider>();
                (sole.center, sole.size) = (new Vector3(0, -0.05f, 0.05f), new Vector3(0.1f, 0.3f, 0.1f));
            }
            return root;
        }

        static void CreateActors()
        {
            // The template is built inside the fill, so it exists before the manager wakes and
            // clones it.
            var manager = Add<ActorsManager>("Actors", m => m.actorPrefab = ActorTemplate());
            // The prefab's listener: a take written to its file (not one dropped) gets the live actor's filters in its .meta.
            foreach (var actor in manager.livePool)
            {
                // One listener per live pooled actor; playback actors get none.
                var listener = actor.gameObject.AddComponent<StudioEventListenerRecording>();
                listener.Event = onFlush;
                // The lambda captures the loop's own actor, so each listener saves the meta file
                // of the actor it sits on.
                listener.Response.AddListener(take => actor.GetComponent<FilteredActor>().SaveLiveMetaFile());
            }
        }

        static void CreateHub()
        {
            networkConfig = Asset<NetworkConfigVariable>("networkConfig");
            // Made here, before the hub is added, because the hub's fill reads it.
            networkConfig.Value = new QueryWriteNetwork();
            // The COM name and the suit name each get a variable of their own, held only through
            // this config.
            networkConfig.Value.comname = Ref<StringReference, string, StringVariable>(Asset<StringVariable>("comname"));
            networkConfig.Value.suitname = Ref<StringReference, string, StringVariable>(Asset<StringVariable>("suitname"));
            Add<HubInterface>("Hub", hub =>
            {
                hub.networkConfig = networkConfig;
                hub.coms = Asset<StudioStringData>("coms");
                // The hub's state flags are fresh variables not stored in any field here.
                hub.processingVar = Asset<BoolVariable>("processing");
                hub.processingListVar = Asset<BoolVariable>("processingList");
                hub.wifiScanningVar = Asset<BoolVariable>("wifiScanning");
                hub.connectingVar = Asset<BoolVariable>("connecting");
                hub.connectedVar = Asset<BoolVariable>("connected");
                hub.writingConfig = Asset<BoolVariable>("writingConfig");
            });
        }
    }
}
