/*
 * Builds the actor-facing panels and the actor prefab's tools. CreateActorPanels wires the debug
 * recorder, the header buttons, the machine learning panel and the poor-data panel to their named
 * children. DiagnosticsCard then makes one inactive card, and each pooled actor gets handlers that
 * copy the card when it comes alive and destroy the copy when it dies. ActorTools is called on the
 * actor template before the actors manager clones it, so each pooled actor inherits the
 * personalities, ghost materials and views it adds.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Studio;
using Jalvorix.Smartsuit.Studio.Research;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The actor's tools: a diagnostics card for each live or playback actor (copied from one card when the
    /// actor comes alive, removed when it dies), the header's button that calls the suits, the debug recorder,
    /// the ML capture, the poor-data warning, and on the actor prefab its characters, ghost materials and the
    /// views the card switches on.
    /// </summary>
    public static partial class StudioStart
    {
        /// <summary>
        /// Each panel's fields are filled from children looked up by name under ui, and its buttons
        /// get listeners on the panel's own methods; the header buttons are found under the Header
        /// child.
        /// </summary>
        static partial void CreateActorPanels(Transform ui)
        {
            var debugRec = Ui<DebugRecorderPanel>(ui, "DebugRecorderPanel");
            // With useConstant off, both references read the shared recording variables, the same
            // way Ref builds them in the core.
            debugRec.isRecording = new BoolReference { useConstant = false, variable = Shared<BoolVariable>("isRecording") };
            debugRec.activeRecording = new RecInfoReference { useConstant = false, variable = Shared<RecInfoVariable>("activeRecording") };
            debugRec.introContainer = Ui<RectTransform>(debugRec.transform, "Intro").gameObject;
            debugRec.progressContainer = Ui<RectTransform>(debugRec.transform, "Progress").gameObject;
            debugRec.progress = Ui<Image>(debugRec.progressContainer.transform, "Bar");
            debugRec.countDownTxt = Ui<Text>(debugRec.progressContainer.transform, "CountDown");
            debugRec.filesContainer = Ui<RectTransform>(debugRec.transform, "Files").gameObject;
            debugRec.filesTxt = Ui<Text>(debugRec.filesContainer.transform, "Text");
            debugRec.startProgressButton = Ui<Button>(debugRec.introContainer.transform, "Start");
            debugRec.startProgressButton.onClick.AddListener(debugRec.StartDebugRecording);
            debugRec.doneButton = Ui<Button>(debugRec.filesContainer.transform, "Done");
            debugRec.doneButton.onClick.AddListener(debugRec.DoneClicked);
            Ui<Button>(debugRec.filesContainer.transform, "OpenFolder").onClick.AddListener(debugRec.OpenExportFolder);
            debugRec.closeBtn = Ui<Button>(debugRec.transform, "Close");
            debugRec.closeBtn.onClick.AddListener(() => debugRec.HidePanel(true));
            var openDebugRec = Ui<Button>(ui.Find("Header"), "DebugRecorderBtn");
            // The header button names the panel it opens by the recorder panel's full type name.
            openDebugRec.gameObject.AddComponent<OpenPanelGeneric>().panelName = typeof(DebugRecorderPanel).FullName;
            openDebugRec.gameObject.AddComponent<Tooltip>().tip = "Debug recording";
            var hijack = Ui<Button>(ui.Find("Header"), "HijackBtn");
            hijack.gameObject.AddComponent<BtnHijack>();
            hijack.gameObject.AddComponent<Tooltip>().tip = "Call the suits on this network to this computer";

            var ml = Ui<MachineLearningPanel>(ui, "MachineLearningPanel");
            ml.suitname = Ui<Text>(ml.transform, "SuitName");
            ml.frames = Ui<Text>(ml.transform, "Frames");
            ml.statusTxt = Ui<Text>(ml.transform, "Status");
            Ui<Button>(ml.transform, "Grab").onClick.AddListener(ml.GrabFrame);
            Ui<Button>(ml.transform, "Export").onClick.AddListener(ml.Export);
            Ui<Button>(ml.transform, "Reset").onClick.AddListener(ml.Reset);
            Ui<Button>(ml.transform, "Close").onClick.AddListener(ml.HidePanel);

            var poorData = Ui<PoorDataPanel>(ui, "PoorDataPanel");
            Ui<Text>(poorData.transform, "Text").text = "Poor data: sensors report magnetic interference.";
            poorData.displayToggle = Ui<Toggle>(poorData.transform, "DontShowAgain");
            // Every change of the DontShowAgain toggle goes straight to SetPoorDataDisplayValue
            // with the toggle's new value.
            poorData.displayToggle.onValueChanged.AddListener(poorData.SetPoorDataDisplayValue);
            Ui<Button>(poorData.transform, "Close").onClick.AddListener(() => poorData.HidePanel(true));

            // The actor's isRecording is not serialized, so each copy of the prefab is given it here.
            foreach (var actor in ActorsManager.I.livePool.Concat(ActorsManager.I.playbackPool))
                actor.isRecording = Ref<BoolReference, bool, BoolVariable>(isRecording);
            var diagnostics = Ui<RectTransform>(ui, "Diagnostics");
            diagnostics.gameObject.AddComponent<ContentSizeFitter>();
            diagnostics.gameObject.AddComponent<ContentSizeFitterForced>();   // as high as its cards
            // The template that is copied for each actor below.
            var card = DiagnosticsCard(diagnostics);
            // Both the live and the playback pools are walked, so every pooled actor of either
            // kind gets the two handlers.
            foreach (var actor in ActorsManager.I.livePool.Concat(ActorsManager.I.playbackPool))
            {
                // Declared inside the loop, so each actor's resurrect and death handlers share one
                // variable of their own; declared outside, every actor would remove the last card
                // made.
                DiagnosticsPanel copy = null;
                actor.OnReserect += () =>
                {
                    // Parented under the container so the layout fitters size it; Init receives
                    // this actor.
                    copy = Object.Instantiate(card, diagnostics);
                    copy.Init(actor);
                    // Listeners added at runtime are not copied by Instantiate, so each copy's
                    // broadcast toggle is wired to its own ToggleBroadcast here.
                    copy.broadcastToggle.OnChange.AddListener(copy.ToggleBroadcast);
                    // The template is inactive, so the copy starts inactive too and shows only
                    // now.
                    copy.gameObject.SetActive(true);
                };
                // A take's unload kills every pooled playback actor, those without a card too.
                actor.OnDeath += () => { if (copy) Object.Destroy(copy.gameObject); };
            }
        }

        // The card the diagnostics list copies for each live actor; its buttons call their own card.
        static DiagnosticsPanel DiagnosticsCard(Transform parent)
        {
            var d = Ui<DiagnosticsPanel>(parent, "DiagnosticsCard");
            // Inactive so the template does not appear in the list beside the copies.
            d.gameObject.SetActive(false);
            d.isRecording = new BoolReference { useConstant = false, variable = Shared<BoolVariable>("isRecording") };
            // A LayoutElement lets the container's layout and fitters take the card's size into
            // account.
            d.gameObject.AddComponent<LayoutElement>();
            d.nameTxt = Ui<Text>(d.transform, "Name");
            d.nameTxt.gameObject.AddComponent<Tooltip>();
            d.profileTxt = Ui<Text>(d.transform, "Profile");
            d.fpsTxt = Ui<Text>(d.transform, "FPS");
            d.vFpsTxt = Ui<Text>(d.transform, "VFPS");
            d.initializingIndicator = Ui<Text>(d.transform, "Initializing");
            d.predictionText = Ui<Text>(d.transform, "Prediction");
            d.recIndicator = Ui<RectTransform>(d.transform, "PlaybackIndicator").gameObject;
            Ui<Text>(d.recIndicator.transform, "Text").text = "Playback";
            d.doingRecordingIndicator = Ui<RectTransform>(d.transform, "RecordingIndicator").gameObject;
            d.sensorAverage = Ui<Image>(d.transform, "SensorAverage");
            // A new material built from the UI/Default shader is set on the image, and AvgMaterial
            // keeps that same material.
            d.sensorAverage.material = new Material(Shader.Find("UI/Default"));
            d.AvgMaterial = d.sensorAverage.material;
            d.SensorMagRadar = Ui<Image>(d.transform, "MagRadar");
            var bubbles = d.SensorMagRadar.gameObject.AddComponent<StudioObjectVisibility>();   // shown with the magnetic bubbles setting
            // No memory settings: the radar's visibility follows the one persistent setting only.
            bubbles.memorySettings = new StudioObjectVisibility.MemoryVisibilitySetting[0];
            bubbles.persistentSettings = new[] { new StudioObjectVisibility.PersistentVisibilitySetting { setting = SolutionSettingsManager.Setting.studio_magnetic_bubbles, isVisible = true } };
            d.avatarColor = Ui<Image>(d.transform, "AvatarColor");
            d.upgradeBtn = Call(d.transform, "Upgrade", d, "OpenUpgradePanel").gameObject.AddComponent<Image>();
            d.upgradeTooltip = d.upgradeBtn.gameObject.AddComponent<Tooltip>();
            d.buttTip = Ui<Tooltip>(d.transform, "FirmwareTip");
            d.visibilityBtn = Call(d.transform, "Visibility", d, "ToggleActorVisibility").gameObject.AddComponent<Image>();
            d.tposeToggleIcon = Ui<Image>(d.transform, "TPoseToggle");
            d.sensorsToggleIcon = Call(d.transform, "SensorsToggle", d, "ShowSensors").gameObject.AddComponent<Image>();
            d.sensorsModeIcon = Call(d.transform, "SensorsMode", d, "ShowSensorModeBody").gameObject.AddComponent<Image>();
            // The target is left empty here because the ToggleButton it should call is only added
            // on the next line, which then sets it as the target.
            var broadcast = Call(d.transform, "Broadcast", null, "Toggle");
            broadcast.GetComponent<PersistentCall>().target = d.broadcastToggle = broadcast.gameObject.AddComponent<ToggleButton>();
            d.broadcastToggle.bgImg = broadcast.gameObject.AddComponent<Image>();
            broadcast.gameObject.AddComponent<Tooltip>();
            // Two states, broadcast first and unicast second, each white with its own tooltip; the
            // empty arrays and the new event give every state non-null members.
            foreach (var tip in new[] { "Broadcast: the suit streams to every studio", "Unicast: the suit streams to this computer" })
                d.broadcastToggle._states.Add(new ToggleButton.ToggleState { color = Color.white, tooltip = tip, silentStateTrigger = new CompareState[0], OnActivate = new UnityEngine.Events.UnityEvent(), onActivateGeneric = new GenericAction[0] });
            d.restartButton = Call(d.transform, "Restart", d, "RestartSuit").gameObject;
            // While the card's actor is live: restart can be clicked, and hovering shows clear calibration.
            var live = d.gameObject.AddComponent<CompareStateDiagnosticIsPlayback>();
            (live.target, live.UseLive, live.IsLive) = (d, true, true);
            d.restartButton.AddComponent<InteractableByState>().state = live;
            d.calibrationButton = Ui<Button>(d.transform, "Calibrate").gameObject;
            // Instantiate remaps references inside the copied card, so in each copy this panel and
            // the compare state's target point at that copy, not at the template.
            d.calibrationButton.AddComponent<BtnApose>().panel = d;
            // Focus moves the camera onto the actor; the focused card's button then puts it back.
            Call(d.transform, "Focus", d, "FocusActor");
            d.cameraFocus = Call(d.transform, "Unfocus", d, "CenterMonkey");
            Call(d.transform, "Raw", d, "RequestRaw");
            Call(d.transform, "Fused", d, "RequestFused");
            Call(d.transform, "SelectProfile", d, "ShowProfileSelector");
            Call(d.transform, "BodyDimensions", d, "OpenBodyDimensionsPanel");
            var hover = d.gameObject.AddComponent<Jalvorix.UI.Effects.HoverEffect>();
            (hover.requiredState, hover.visibleOnHover) = (live, new[] { Call(d.transform, "ClearCalibration", d, "ClearCalibration").gameObject });
            Call(d.transform, "SensorStatus", d, "ToggleSensorStatus");
            Call(d.transform, "RawDiagnostics", d, "ToggleRawDiag");
            Call(d.transform, "SensorPositions", d, "ToggleBodyModel");
            Call(d.transform, "SensorBones", d, "ToggleBodyModeBones");
            Call(d.transform, "SensorArrows", d, "ToggleBodyModelArrows");
            Call(d.transform, "InspectSensors", d, "ToggleInspectSensors");
            Call(d.transform, "FootLocking", d, "ToggleLockingBalls");
            Call(d.transform, "MachineLearning", d, "ShowDeepLearning");
            // expandIndicator is the Arrow inside the Expand button, not the button itself.
            d.expandIndicator = Ui<spinnerhelper>(Call(d.transform, "Expand", d, "ToggleMax").transform, "Arrow");
            d.highlighter = Ui<RectTransform>(d.transform, "Highlighter").gameObject;
            d.highlightRenderer = Child<MeshRenderer>(d.highlighter.transform, "Ring");
            // The bubble sits under the list, outside the card, so Instantiate leaves this
            // reference as it is and every copied card shares this one bubble.
            d.nameBubble = Ui<NameLabelBubble>(parent, "NameBubble");
            d.nameBubble.nameTxt = Ui<Text>(d.nameBubble.transform, "Text");
            var fit = d.nameBubble.gameObject.AddComponent<Jalvorix.Smartsuit.Studio.UI.AdjustSizeToFitChild>();   // as wide as the name
            (fit.target, fit.settings.adjustHorizontal) = (d.nameBubble.nameTxt.rectTransform, true);
            // Hidden until a card calls SetActor, which activates it over the actor's head.
            d.nameBubble.gameObject.SetActive(false);
            d.personalityParent = Ui<RectTransform>(d.transform, "Personalities");
            var persona = Call(d.transform, "PersonalityButton", null, "SelectActor");
            // Kept inside the card, unlike the bubble, so each copy gets its own button template;
            // it is made inactive so the template itself is not shown.
            d.personalityBtnPrefab = persona.gameObject.AddComponent<PersonalityButton>();
            d.personalityBtnPrefab.btnImg = persona.gameObject.AddComponent<Image>();
            // As with Broadcast, the target is set once the PersonalityButton exists.
            persona.GetComponent<PersistentCall>().target = d.personalityBtnPrefab;
            persona.gameObject.SetActive(false);
            // One icon for each place of a sensor on the suit, named after it, with its address in hex.
            var sensors = Ui<RectTransform>(d.transform, "Sensors");
            d.bodymodelModeIcons = new[] { sensors.gameObject };
            // One entry per SensorIdentifier value, in enum order, each taken from the child named
            // after that value. hex is the value cast to byte in two upper-case digits, so a value
            // of 10 gives 0A, and a value above 255 keeps only its low byte.
            d.sensorIcons = System.Array.ConvertAll((SensorIdentifier[])System.Enum.GetValues(typeof(SensorIdentifier)), id =>
            {
                var icon = Ui<Image>(sensors, id.ToString());
                icon.gameObject.AddComponent<Tooltip>();
                return new SensorIcon { hex = ((byte)id).ToString("X2"), sensor = id.ToString(), icon = icon };
            });
            return d;
        }

        // The actor prefab's own character and the alternative one (a skeleton kept beside the prefab,
        // which ActorPersonalities copies for each actor), its ghost materials, and the views its card
        // switches on (off until then).
        static void ActorTools(GameObject root)
        {
            var actor = root.GetComponent<SmartsuitStudioActor>();
            var body = root.transform.Find("Body").gameObject;
            // The prefab's own personality points at the actor and its Body object.
            var own = root.AddComponent<Personality>();
            (own.actor, own.geometry, own.persona) = (actor, body, Persona.IZZY);
            root.AddComponent<AnimatorCopySource>();
            // The skeleton is made under the prefab's parent, the inactive holder, so it stays
            // asleep like the prefab itself.
            var skeleton = Rig("Skeleton", root.transform.parent);
            var other = skeleton.AddComponent<Personality>();
            (other.persona, other.target, other.geometry) = (Persona.SKELETON, SkeletonTarget.MAX_BVHBIPED, skeleton.transform.Find("Body").gameObject);
            skeleton.AddComponent<AnimatorCopyPoseFiltered>();
            skeleton.AddComponent<ScaleAvatar>();   // an export's T-pose of the hips reads it
            // Only the skeleton is added to the list; the prefab's own personality is not in it.
            root.AddComponent<ActorPersonalities>().personalities.Add(other);

            var ghost = root.AddComponent<SmartsuitTransparency>();
            ghost.actor = actor;
            ghost._renderer = body.GetComponent<SkinnedMeshRenderer>();
            ghost.transparencyShader = Shader.Find("Standard");
            // Each call makes a new Standard material with the given name, so no two of the six
            // slots share a material.
            Material Suit(string name) { return new Material(Shader.Find("Standard")) { name = name }; }
            (ghost._main, ghost._detail, ghost._warrning) = (Suit("Suit"), Suit("SuitDetail"), Suit("SuitWarning"));
            (ghost._maintransparent, ghost._detailtransparent, ghost._warrningtransparent) = (Suit("SuitTransparent"), Suit("SuitDetailTransparent"), Suit("SuitWarningTransparent"));
            ghost.detail = 1;
            // The body starts with the two non-transparent materials, main then detail.
            ghost._renderer.sharedMaterials = new[] { ghost._main, ghost._detail };

            root.AddComponent<SensorDiagnostics>().enabled = false;
            root.AddComponent<Extra.SmartsuitDiagnostics>().enabled = false;
            // One empty mesh and one Standard material serve as the marker for every sensor, bone,
            // arrow and locking slot below.
            var mark = new Jalvorix.Structs.meshGroup { mesh = new Mesh(), material = new Material(Shader.Find("Standard")) };
            var positions = root.AddComponent<SensorPositions>();
            (positions.sensor, positions.bone, positions.arrow, positions.enabled) = (mark, mark, mark, false);
            var locking = root.AddComponent<FootLockingShow>();
            (locking.mesh, locking._VirtualSensor, locking.enabled) = (mark, mark, false);
            // Raw sensor display is the only view here added without being disabled.
            root.AddComponent<RawSensorDisplay>();
            var inspect = root.AddComponent<inspectSensorsLinked>();
            inspect.enabled = false;
            inspect.SendMessage("setSensorMapDefault");   // the sensor map its context menu fills in the editor
            // The InspectSensors view's camera is made orthographic and switched off, and its
            // SensorBox is kept inactive as the prefab the inspector uses.
            var view = Child<Transform>(root.transform, "InspectSensors");
            inspect.myCamera = Child<Camera>(view, "Camera");
            inspect.myCamera.orthographic = true;
            inspect.myCamera.gameObject.SetActive(false);
            inspect.prefab = Child<MeshRenderer>(view, "SensorBox").gameObject;
            inspect.prefab.SetActive(false);
        }
    }
}
