/*
 * Builds the timeline and export UI when the studio starts. It adds and configures components on
 * children of the Timeline's RecorderPanel: the record and transport buttons, the frame count, the
 * scrubber, the time slices, the region strip, and the advanced playback controls with speed
 * snapping and a zoom bar. CreateExport then builds the export panel, its options and the progress
 * indicator. Small helpers each set up one widget and return the component the caller still has to
 * configure. Several widgets share references, such as the recording flag and active take used by
 * both the duration text and the record button, and the format lists passed to many export
 * options.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Jalvorix.Studio;
using Jalvorix.UI;
using Setting = Jalvorix.Studio.SolutionSettingsManager.Setting;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The takes' panels: the timeline's transport, scrubber, speed and regions with their undo, and the
    /// export panel with its options and its progress indicator (the undo history is the filters' "History").
    /// </summary>
    public static partial class StudioStart
    {
        static partial void CreateTakePanels(Transform ui)
        {
            // The 1000-unit width matches the scrubber, time slices, region strip and zoom bar set
            // below, so their 1000-wide strips span the same length.
            var timeline = (RectTransform)ui.Find("Timeline");
            timeline.sizeDelta = new Vector2(1000, 120);
            // The lock flag is the shared BoolVariable named "timelineLockedOpen". Anything else
            // that fetches that name through Shared works with the same variable.
            timeline.gameObject.AddComponent<RecorderShowHide>().lockedOpen = Ref<BoolReference, bool, BoolVariable>(Shared<BoolVariable>("timelineLockedOpen"));
            var recorder = timeline.Find("RecorderPanel");
            // This uses the generic overload: the button calls SuitDataRecorder's ToggleRecording.
            // The state component type passed here decides when the button can be clicked.
            var record = Transport<SuitDataRecorder, CompareStateAnyLiveOrRecording>(recorder, "Record", "ToggleRecording");
            var duration = Ui<Text>(record.transform, "Duration").gameObject.AddComponent<RecordingDurationText>();
            (duration.isRecording, duration.currentOrLastRecording) = (Ref<BoolReference, bool, BoolVariable>(isRecording), Ref<RecInfoReference, RecInfo, RecInfoVariable>(activeRecording));
            var recBtn = record.gameObject.AddComponent<RecBtn>();
            (recBtn.isRecording, recBtn.activeRecording, recBtn.btnBg) = (duration.isRecording, duration.currentOrLastRecording, record.gameObject.AddComponent<Image>());
            (recBtn.animate, recBtn.recCanvas, recBtn.animatedObject) = (true, ui.GetComponent<Canvas>(), record.gameObject);
            // The tip is built here so that it listens on the recorder for the end of each
            // recording.
            NewRecordingTip(ui, recorder);
            // Play sets useIsPlaying but leaves isPlaying at its default, while Pause sets
            // isPlaying to true. This ties the two buttons to opposite playing states.
            Transport(recorder, "Play", "PlayS").useIsPlaying = true;
            var pause = Transport(recorder, "Pause", "PauseS");
            (pause.useIsPlaying, pause.isPlaying) = (true, true);
            Transport(recorder, "Stop", "StopS");
            // LoopOn and LoopOff follow the same pairing: LoopOff alone sets isLooping to true.
            Transport(recorder, "LoopOn", "EnableLoop").useLooping = true;
            var loopOff = Transport(recorder, "LoopOff", "DisableLoop");
            (loopOff.useLooping, loopOff.isLooping) = (true, true);
            var frame = Ui<ShowFrameCount>(recorder, "Frame");
            frame.text = frame.gameObject.AddComponent<Text>();
            // The frame count reads the first pooled playback. playbackPool must already hold at
            // least one entry when this runs, or index 0 throws.
            frame.rawPlayback = ActorsManager.I.playbackPool[0].GetComponent<RawPlayback>();
            // ShowHideOnPlayback is handed the same Text that shows the frame number.
            frame.gameObject.AddComponent<ShowHideOnPlayback>().txt = frame.text;
            var unfocus = Ui<UnfocusRegionBtn>(recorder, "UnfocusRegion");
            unfocus.gameObject.AddComponent<Button>().onClick.AddListener(unfocus.UnfocusRegion);
            Scrubber(recorder);
            // A pivot x of 0 puts the strip's origin at its left edge. The 1000 × 20 size matches
            // the scrubber above it.
            var slices = (RectTransform)Ui<TimeSlices>(recorder, "TimeSlices").transform;
            (slices.pivot, slices.sizeDelta) = (new Vector2(0, 0.5f), new Vector2(1000, 20));
            // Only one TimeSlice child and its label are set up here.
            var slice = Ui<TimeSlice>(slices, "TimeSlice");
            slice.txt = Ui<Text>(slice.transform, "Text");
            Regions(recorder);

            var advanced = Ui<AdvancedPlaybackControlPanel>(recorder, "AdvancedPlayback");
            Ui<Button>(advanced.transform, "Previous").onClick.AddListener(advanced.PreviousFrame);
            Ui<Button>(advanced.transform, "Next").onClick.AddListener(advanced.NextFrame);
            Ui<Button>(advanced.transform, "Begin").onClick.AddListener(advanced.GoToBegin);
            Ui<Button>(advanced.transform, "End").onClick.AddListener(advanced.GoToEnd);
            // The speed slider snaps to fixed values and writes the chosen speed into the shared
            // playbackSpeed float.
            var speed = Ui<Slider>(advanced.transform, "Speed").gameObject.AddComponent<SliderSnapperWholeKeys>();
            speed.reference = Ref<FloatReference, float, FloatVariable>(playbackSpeed);
            // There are six snaps, each labelled with its float's ToString(). For example, 1
            // becomes "1" and 0.25 becomes "0.25", with the decimal separator following the
            // current culture.
            speed.snaps = System.Array.ConvertAll(new[] { 0.1f, 0.25f, 0.5f, 1, 2, 4 }, v => new SliderSnapperWholeKeys.SnapValue { value = v, label = v.ToString() });
            // Index 3 is the fourth snap, the value 1 (normal speed). The resetter's defaultValue
            // of 3 below points at the same index.
            speed.defaultIndex = 3;
            // The slider starts hidden; the SpeedBtn click toggles its wrapper, which is this same
            // object.
            speed.gameObject.SetActive(false);
            speed.OnSnap.AddListener(advanced.SetPlaybackSnap);
            Ui<Text>(speed.transform, "Value").gameObject.AddComponent<UI.SliderValueToText>();
            var reset = speed.gameObject.AddComponent<SliderResetter>();
            (reset.slider, reset.state, reset.defaultValue) = (speed.GetComponent<Slider>(), speed.gameObject.AddComponent<ButtonGUIState>(), 3);
            reset.state.graphic = Ui<Image>(speed.transform, "Handle");
            var speedSettings = advanced.gameObject.AddComponent<SpeedSettings>();
            speedSettings.sliderWrapper = speed.gameObject;
            Ui<Button>(advanced.transform, "SpeedBtn").onClick.AddListener(speedSettings.ToggleSpeedSliderWrapper);
            Zoom(advanced.transform);
            var showAdvanced = Ui<Toggle>(recorder, "Advanced");
            // Every change of the Advanced toggle is stored in the solution's
            // studio_advanced_playback setting.
            showAdvanced.onValueChanged.AddListener(on => SolutionSettingsManager.SetBool(Setting.studio_advanced_playback, on));
            // Advanced playback is off when the studio starts and when a project opens.
            OnSolutionSelected(recorder, recorder.gameObject.AddComponent<ResetAdvancedPlaybackToHide>().ResetAdvancedPlayback);
            // Each solution event also unticks the Advanced toggle, so the toggle agrees with the
            // reset panel. The listener is looked up with GetComponent, so a
            // StudioEventListenerSolution must already be on the recorder when this runs, or this
            // line throws.
            recorder.GetComponent<StudioEventListenerSolution>().Response.AddListener(_ => showAdvanced.isOn = false);

            // The export panel is built last, once the recorder panel that holds ExportBtn is set
            // up.
            CreateExport(ui, recorder);
        }

        // After a take, a tip names the live filters it was recorded with (when advanced playback is off).
        static void NewRecordingTip(Transform ui, Transform recorder)
        {
            var tip = Ui<NewRecordingTooltip>(ui, "NewRecordingTooltip");
            tip.contentText = Ui<Text>(tip.transform, "Text");
            (tip.beforeFiltersContent, tip.afterFiltersContent) = ("This take was recorded with ", "on. Turn on advanced playback to change its filters.");
            Ui<Button>(tip.transform, "Close").onClick.AddListener(tip.HidePanel);
            // The tip starts hidden. Only the recordingFinished response below can bring it up.
            tip.gameObject.SetActive(false);
            var listener = recorder.gameObject.AddComponent<StudioEventListener>();
            // The listener is bound to the shared recordingFinished event, and each raise calls
            // ShowPanelIfNecessary.
            listener.Event = recordingFinished;
            listener.Response.AddListener(tip.ShowPanelIfNecessary);
        }

        // A button of the scene's generic call of T's method, clickable while its state S passes.
        static S Transport<T, S>(Transform parent, string name, string method) where S : CompareState
        {
            // Generic binds the named button to T's method given by name. The state S is then
            // added to the button's own object and stored in the settings.
            var button = Generic<T>(Ui<Button>(parent, name), method);
            button.settings = new ButtonGenericSettings { updateButtonState = true, state = button.gameObject.AddComponent<S>() };
            // The cast always succeeds, because the stored state is the S added on the line above.
            return (S)button.settings.state;
        }

        // A transport button: RawPlayback's static method, clickable while a take is loaded (and the state set on it passes).
        static CompareStatePlayback Transport(Transform parent, string name, string method)
        {
            // Every transport button from this overload also requires a loaded take, on top of the
            // flags its caller sets.
            var state = Transport<RawPlayback, CompareStatePlayback>(parent, name, method);
            (state.useHasRecording, state.hasRecording) = (true, true);
            return state;
        }

        // The zoom bar: the shown part of the take (dragged by its middle or its ends) over the whole take's playhead.
        static void Zoom(Transform advanced)
        {
            var zoom = Ui<ZoomRegion>(advanced, "Zoom");
            // The zoom bar's own RectTransform is the container. Its left pivot and 1000 width
            // line it up with the scrubber.
            zoom.regionContainer = (RectTransform)zoom.transform;
            (zoom.regionContainer.pivot, zoom.regionContainer.sizeDelta) = (new Vector2(0, 0.5f), new Vector2(1000, 20));
            zoom.slider = Ui<Slider>(zoom.transform, "Playhead");
            zoom.region = Ui<RectTransform>(zoom.transform, "Region");
            // With a left pivot, the region's anchored x is its start, and its width grows to the
            // right.
            zoom.region.pivot = new Vector2(0, 0.5f);
            // Dragging the middle of the region goes to one handler. The Left and Right children
            // have their own handlers for the two ends.
            zoom.region.gameObject.AddComponent<ZoomHandler>().OnDragHandler.AddListener(zoom.RegionHandler_OnDragHandler);
            Ui<ZoomHandler>(zoom.region, "Left").OnDragHandler.AddListener(zoom.LeftHandler_OnDragHandler);
            Ui<ZoomHandler>(zoom.region, "Right").OnDragHandler.AddListener(zoom.RightHandler_OnDragHandler);
        }

        // The scene's EventTrigger: pointer down and up call the component's methods.
        class PointerCalls : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
        {
            /// <summary>
            /// Both events are created with the component, so listeners can be added right after
            /// AddComponent without a null check.
            /// </summary>
            public UnityEngine.Events.UnityEvent down = new UnityEngine.Events.UnityEvent(), up = new UnityEngine.Events.UnityEvent();
            public void OnPointerDown(PointerEventData data) { down.Invoke(); }
            public void OnPointerUp(PointerEventData data) { up.Invoke(); }
        }

        /// <summary>
        /// Sets up the scrubber: a runtime Slider whose changes call GoToFrame, a tooltip on its
        /// handle, a ruler, and pointer down/up calls.
        /// </summary>
        static void Scrubber(Transform recorder)
        {
            var scrubber = Ui<RecordingSlider>(recorder, "Scrubber");
            ((RectTransform)scrubber.transform).sizeDelta = new Vector2(1000, 20);
            scrubber.slider = scrubber.gameObject.AddComponent<Slider>();
            scrubber.draggingKey = Ref<BoolReference, bool, BoolVariable>(Shared<BoolVariable>("draggingKey"));
            scrubber.tooltip = scrubber.gameObject.AddComponent<Tooltip>();
            scrubber.tipTarget = Ui<RectTransform>(scrubber.transform, "Handle");
            scrubber.filler = Ui<Image>(scrubber.transform, "Filler").gameObject;
            // Unity invokes onValueChanged for any assignment to Slider.value, so every value
            // change, including one made from code, calls GoToFrame.
            scrubber.slider.onValueChanged.AddListener(scrubber.GoToFrame);
            Ruler((RectTransform)scrubber.transform);
            // PointerCalls turns press and release on the scrubber into calls to its Down and Up
            // methods.
            var pointer = scrubber.gameObject.AddComponent<PointerCalls>();
            pointer.down.AddListener(scrubber.Down);
            pointer.up.AddListener(scrubber.Up);
        }

        // A timeline's ruler: a mark every tenth of the take, for the pointer to press on or drag between.
        static void Ruler(RectTransform strip)
        {
            // Places eleven ticks, Tick0 to Tick10, from the rect's left edge at steps of width /
            // 10. On a 1000-wide strip with a centre pivot, rect.x is -500, so the ticks sit at
            // -500, -400 … 500. With a left pivot they sit at 0 … 1000.
            for (int i = 0; i <= 10; i++) Ui<RectTransform>(strip, "Tick" + i).localPosition = new Vector3(strip.rect.x + strip.rect.width * i / 10, 0, 0);
        }

        // The timeline's region strip (drag on it to add a region) and the region panel it copies for each region.
        static void Regions(Transform recorder)
        {
            // The region strip is 40 high, twice the scrubber, with the same left pivot and 1000
            // width.
            var regions = Ui<RegionContainer>(recorder, "Regions");
            var rect = (RectTransform)regions.transform;
            (rect.pivot, rect.sizeDelta) = (new Vector2(0, 0.5f), new Vector2(1000, 40));
            regions.container = Ui<RectTransform>(regions.transform, "Container");
            regions.container.anchorMin = Vector2.zero;
            (regions.container.anchorMax, regions.container.pivot, regions.container.sizeDelta, regions.container.anchoredPosition) = (Vector2.one, new Vector2(0, 0.5f), Vector2.zero, Vector2.zero);
            (regions.timeline, regions.front, regions.back) = (recorder, Ui<RectTransform>(regions.transform, "Front"), Ui<RectTransform>(regions.transform, "Back"));
            // The ruler here uses the strip's left pivot, so its ticks run from 0 to 1000.
            Ruler(rect);
            regions.gameObject.AddComponent<TipTimeline>().tooltip = regions.gameObject.AddComponent<Tooltip>();

            // The panel is hidden and kept as regionPrefab, so the template itself never shows.
            // Each region gets a copy of it.
            var panel = Ui<RegionPanel>(regions.transform, "RegionPanel");
            panel.gameObject.SetActive(false);
            regions.regionPrefab = panel;
            var p = panel.transform;
            panel.bgImg = panel.gameObject.AddComponent<Image>();
            panel.cgroup = panel.gameObject.AddComponent<CanvasGroup>();
            Call(p, "Select", panel, "SelectRegion");
            panel.nameField = Ui<InputField>(p, "Name");
            Listen(panel.nameField, "onEndEdit", panel, "Rename");
            var hover = Ui<RectTransform>(p, "Frames");
            // Only the Frames child, which holds the start and end frame texts, is listed to show
            // on hover.
            panel.activeOnHover = new List<GameObject> { hover.gameObject };
            panel.startFrameTxt = Ui<Text>(hover, "StartFrame");
            panel.endFrameTxt = Ui<Text>(hover, "EndFrame");
            panel.startTime = Ui<Text>(p, "Start");
            panel.endTime = Ui<Text>(p, "Length");
            panel.progress = Ui<Image>(p, "Progress");
            var actions = Ui<RegionActionsContainer>(p, "Actions");
            (actions.regionRect, actions.minWidth) = ((RectTransform)p, 120);
            panel.playImg = Call(actions.transform, "Play", panel, "PlayRegion").gameObject.AddComponent<Image>();
            Call(actions.transform, "Remove", panel, "RemoveRegion");
            Call(actions.transform, "Snippet", panel, "MakeRecordingSnippet");
            panel.sameNameErrorPanel = Ui<RectTransform>(p, "SameNameError").gameObject;
            panel.sameNameErrorMessage = Ui<Text>(panel.sameNameErrorPanel.transform, "Text");
            panel.sameNameErrorMessage.text = "A region with this name already exists.";
            Call(panel.sameNameErrorPanel.transform, "Close", panel, "CloseSameNameErrorPanel");
            // The Outline sits on the name field, next to the same-name error panel and its
            // message.
            panel.sameNameErrorOutline = panel.nameField.gameObject.AddComponent<Outline>();
            (panel.leftHandle, panel.rightHandle) = (Handle(panel, "Left"), Handle(panel, "Right"));
        }

        /// <summary>
        /// Each handle keeps a back reference to its panel, plus its tip text object and extender
        /// image.
        /// </summary>
        static RegionPanelHandle Handle(RegionPanel panel, string name)
        {
            var handle = Ui<RegionPanelHandle>(panel.transform, name);
            handle.panel = panel;
            handle.tip = handle.gameObject.AddComponent<CustomTip>();
            handle.tip.tip = Ui<Text>(handle.transform, "Tip").gameObject;
            handle.extender = Ui<Image>(handle.transform, "Extender").gameObject;
            return handle;
        }

        static void CreateExport(Transform ui, Transform recorder)
        {
            // The export options and the preprocessor are created through Add with a name and an
            // initialiser. The options get the current project file, and the preprocessor gets the
            // shared "playbacks" source.
            var options = Add<CloneExportOptions>("Export", o => o.currentProjectFile = CurrentProjectFile());
            Add<FilteredActorPreprocessor>("Preprocessor", f => f.playbacks = Shared<DataSourcePlaybackActors>("playbacks"));
            var exportBtn = Ui<ExportBtn>(recorder, "ExportBtn");
            exportBtn.btn = exportBtn.gameObject.AddComponent<Button>();
            exportBtn.bgImg = exportBtn.gameObject.AddComponent<Image>();
            // ExportBtn gets its own Button and background Image; a click calls its Export.
            exportBtn.btn.onClick.AddListener(exportBtn.Export);

            var panel = Ui<ExportPanel>(ui, "ExportPanel");
            var p = panel.transform;
            panel.distancer = panel.gameObject.AddComponent<UI_MaintainDistance>();
            // The drop target uses a new Image on the panel as its background.
            panel.gameObject.AddComponent<ExportRecordingDropable>().bckgndImage = panel.gameObject.AddComponent<Image>();
            OnSolutionSelected(panel, panel.OnSelectSolution);
            // Both the panel and the options react to a newly selected solution.
            OnSolutionSelected(options, options.OnSelectSolution);
            panel.container = Ui<RectTransform>(p, "Files");
            // The file row is a template: its toggle starts on, so copied rows start ticked, and
            // it is hidden and stored as imaginePrefab.
            var row = Ui<ExportRecOption>(p, "FileRow");
            row.currentSolution = CurrentSolution();
            row.toggle = row.gameObject.AddComponent<Toggle>();
            row.toggle.isOn = true;
            row.fileTxt = Ui<Text>(row.transform, "File");
            var rowSize = row.gameObject.AddComponent<ExportRowSize>();
            (rowSize.hook, rowSize.scroller) = ((RectTransform)row.fileTxt.transform, (RectTransform)p);
            panel.container.gameObject.AddComponent<ExportContentSize>();
            row.gameObject.SetActive(false);
            panel.imaginePrefab = row.gameObject;
            foreach (var format in new[] { ExportPanel.ExportFormat.EF_FBX, ExportPanel.ExportFormat.EF_BVH, ExportPanel.ExportFormat.EF_CSV })
            {
                // Substring(3) drops the "EF_" prefix, so EF_FBX looks for the child "FBX", EF_BVH
                // for "BVH" and EF_CSV for "CSV".
                var button = Ui<ExportFormatBtn>(p, format.ToString().Substring(3));
                (button.format, button.bgImg) = (format, button.gameObject.AddComponent<Image>());
                button.gameObject.AddComponent<Button>().onClick.AddListener(button.ToggleFormat);
            }
            // These two lists are passed by reference to many buttons. fbx makes an option usable
            // for FBX only, and animated for FBX and BVH.
            var fbx = new List<ExportPanel.ExportFormat> { ExportPanel.ExportFormat.EF_FBX };
            var animated = new List<ExportPanel.ExportFormat> { ExportPanel.ExportFormat.EF_FBX, ExportPanel.ExportFormat.EF_BVH };
            Ui<ExporterExtension>(p, "Extension").gameObject.AddComponent<Text>();
            var fileName = Ui<CsvFileName>(p, "Folder");
            fileName.field = fileName.gameObject.AddComponent<InputField>();
            (fileName.currentSolution, fileName.currentProjectFile) = (CurrentSolution(), CurrentProjectFile());
            Ui<Button>(fileName.transform, "Browse").onClick.AddListener(fileName.ChangeFileName);

            // The version dropdown lists FBXFileVersion's names in the order Enum.GetNames returns
            // them, which follows the enum's values.
            var version = Dropdown(p, "FbxVersion", System.Enum.GetNames(typeof(CloneExporter.FBXFileVersion))).gameObject.AddComponent<ExportVersionBtn>();
            version.onFormats = fbx;
            // The selected index is discarded; SelectVersion works out the choice itself.
            version.GetComponent<StudioDropdown>().onValueChanged.AddListener(_ => version.SelectVersion());
            foreach (var format in new[] { CloneExporter.FBXFileFormat.Binary, CloneExporter.FBXFileFormat.ASCII })
            {
                // The children are named after the enum values, "Binary" and "ASCII".
                var button = Ui<FbxVersionBtn>(p, format.ToString());
                (button.format, button.bgImg) = (format, button.gameObject.AddComponent<Image>());
                button.gameObject.AddComponent<Button>().onClick.AddListener(button.SetFormat);
                button.gameObject.AddComponent<ExporterInteractableBtn>().onFormats = fbx;
            }
            // The target dropdown has two options, DEFAULT and MAX_BVHBIPED, in that order.
            var target = Dropdown(p, "Target", new[] { SkeletonTarget.DEFAULT.ToString(), SkeletonTarget.MAX_BVHBIPED.ToString() }).gameObject.AddComponent<ExportTargetBtn>();
            target.onFormats = animated;
            target.GetComponent<StudioDropdown>().onValueChanged.AddListener(_ => target.SelectVersion());
            var hierarchy = Ui<Toggle>(p, "Hierarchy").gameObject.AddComponent<HierarchyBtn>();
            hierarchy.GetComponent<Toggle>().onValueChanged.AddListener(hierarchy.ToggleHierarchy);
            var bones = Ui<Toggle>(p, "HumanBonesOnly").gameObject.AddComponent<AllBonesCheck>();
            bones.GetComponent<Toggle>().onValueChanged.AddListener(bones.ToggleBones);
            var interpolation = Ui<InterpolationBtns>(p, "Interpolation");
            // Each of the three interpolation buttons applies to FBX only.
            interpolation.linearBtn = OptionButton(interpolation.transform, "Linear", interpolation.SetLinearInterp, fbx);
            interpolation.cubicBtn = OptionButton(interpolation.transform, "Cubic", interpolation.SetCubicInterp, fbx);
            interpolation.constantBtn = OptionButton(interpolation.transform, "Constant", interpolation.SetConstantInterpo, fbx);
            var resample = Ui<ResampleBtn>(p, "Resample");
            // OptionButton returns the button's Image, which becomes the option's background
            // showing its state.
            resample.bgImg = OptionButton(resample.transform, "Toggle", resample.ToggleClone, fbx);
            resample.field = Ui<InputField>(resample.transform, "Fps");
            resample.field.onEndEdit.AddListener(resample.SetFps);
            // The fps field can be used for FBX and BVH, while its toggle is limited to FBX.
            resample.field.gameObject.AddComponent<ExporterInteractableInput>().onFormats = animated;
            var reducer = Ui<reducerBtn>(p, "KeyReducer");
            reducer.bgImg = OptionButton(reducer.transform, "Toggle", reducer.ToggleClone, fbx);
            var unroll = Ui<UnrollBtn>(p, "Unroll");
            unroll.bgImg = OptionButton(unroll.transform, "Toggle", unroll.ToggleClone, fbx);
            Ui<Button>(p, "Export").onClick.AddListener(panel.Export);
            Ui<Button>(p, "Close").onClick.AddListener(panel.HidePanel);

            var indicator = Ui<ExportIndicatorPanel>(ui, "ExportIndicator");
            // These flags make the progress indicator neither block other panels nor be blocked by
            // them.
            indicator.settings = new StudioPanelSettings { NoBlocking = true, IgnoreBlocking = true, ignoreCatcher = true };
            indicator.indicatorTxt = Ui<Text>(indicator.transform, "Text");
            Ui<Button>(indicator.transform, "Cancel").onClick.AddListener(indicator.CancelExport);
        }

        // An option's button, clickable for the formats it applies to; its image shows whether it is on.
        static Image OptionButton(Transform parent, string name, UnityEngine.Events.UnityAction click, List<ExportPanel.ExportFormat> formats)
        {
            // Adds the click, limits the button to the given formats, and adds and returns the
            // Image last.
            var button = Ui<Button>(parent, name);
            button.onClick.AddListener(click);
            button.gameObject.AddComponent<ExporterInteractableBtn>().onFormats = formats;
            return button.gameObject.AddComponent<Image>();
        }

        // A dropdown with its list's template and these options.
        static StudioDropdown Dropdown(Transform parent, string name, string[] options)
        {
            var dropdown = Choice(parent, name);
            // Each string becomes an OptionData, and the array is turned into the List that
            // AddOptions expects.
            dropdown.AddOptions(System.Array.ConvertAll(options, o => new Dropdown.OptionData(o)).ToList());
            return dropdown;
        }
    }
}
