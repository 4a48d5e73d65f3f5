/*
 * Sets up the studio's remaining widgets at startup by adding and configuring components on
 * children of the UI root. CreateWidgets builds the loader, the quality settings panel, the
 * tutorial, the login name memory, the version and logo widgets, and the header's recording and
 * login states. It also wires the cursors, the mirror button, the avatar drag, and the timeline's
 * duration and last-take button. Small helpers build each labelled selector, field and checkbox so
 * they call the panel's setters. IpFields wires the hub panel's server IP colouring and the note
 * for ports the studio does not listen on.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Jalvorix.Smartsuit.Studio.Tutorial;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The remaining widgets: the quality settings panel and the header's menu button that opens it, the
    /// tutorial with its steps, mask and targets, the scene loader, the version panel
    /// the logo opens (its highlight fades in on hover), the header's state-driven widgets and the remembered
    /// login name; the cursors, the view's mirror button, the avatar's drag, the take's duration and the
    /// last take's button, and the hub panel's IP and port checks.
    /// </summary>
    public static partial class StudioStart
    {
        /// <summary>
        /// The quality panel and the tutorial come first. The tutorial looks up targets such as
        /// "Timeline" and "Diagnostics" by path, and any that Find cannot locate make its
        /// .gameObject access throw.
        /// </summary>
        static partial void CreateWidgets(Transform ui)
        {
            var header = ui.Find("Header");
            Child<UI_Loader>(ui, "UI_Loader");
            CreateQualitySettings(ui, header);
            CreateTutorial(ui, header);

            var firstTime = ui.Find("FirstTimeLocalSettingsPanel");
            Ui<Tooltip>(firstTime, "CityInfo").gameObject.AddComponent<CityInfoTip>();
            var username = ui.Find("Login/LoginPanel/Username").GetComponent<InputField>();
            var remember = username.gameObject.AddComponent<RememberInputValue>();
            (remember.inputfield, remember.stringname, remember.initialvalue) = (username, "username", "");
            // The name is saved each time editing of the field ends.
            username.onEndEdit.AddListener(remember.SaveMem);
            Ui<VersionLabel>(header, "Version");
            var version = Ui<Jalvorix.Studio.StudioVersionPanel>(ui, "StudioVersionPanel");
            version.versionTxt = Ui<Text>(version.transform, "Version");
            Ui<Button>(version.transform, "Close").onClick.AddListener(version.HidePanel);
            var logo = Ui<Button>(header, "Logo");
            // OpenCloseLogin must already be on the Login object, or GetComponent returns null and
            // AddListener throws.
            logo.onClick.AddListener(ui.Find("Login").GetComponent<OpenCloseLogin>().ShowHide);
            var glow = logo.gameObject.AddComponent<ButtonExtended>();
            (glow.targetImage, glow.speed) = (Ui<Image>(logo.transform, "Highlight"), 4);
            var rec = Ui<RectTransform>(header, "RecIndicator").gameObject;
            Ui<Text>(rec.transform, "Text").text = "REC";
            var recVisibility = header.gameObject.AddComponent<ObjectsVisibilityByBool>();
            // With useConstant false, the reference reads the shared "isRecording" variable, so
            // the REC indicator follows recording.
            recVisibility.state = new BoolReference { useConstant = false, variable = Shared<BoolVariable>("isRecording") };
            recVisibility.objects = new System.Collections.Generic.List<GameObject> { rec };
            // The login button is greyed while the login panel is open.
            var loginOpen = Shared<BoolVariable>("loginOpen");
            // The panel's enabled state is synced into loginOpen, which the LoginBtn component on
            // the next line reads.
            ui.Find("Login/LoginPanel").gameObject.AddComponent<SyncBoolVariableWithEnableDisable>().variable = loginOpen;
            header.Find("LoginBtn").gameObject.AddComponent<InteractableByBoolVariable>().variable = loginOpen;

            // The cursors over a link and a key's handle: blank placeholder images.
            var mouse = Child<MouseManager>(ui.parent, "MouseManager");
            (mouse.pointer, mouse.horizontalGrab) = (new Texture2D(32, 32) { name = "Pointer" }, new Texture2D(32, 32) { name = "HorizontalGrab" });
            var mirror = Ui<Button>(header, "MirrorBtn");
            mirror.gameObject.AddComponent<BtnMirrorToggle>();
            mirror.gameObject.AddComponent<Tooltip>().tip = "Mirror the view (Backspace)";
            // Dragging on the body dimensions panel's avatar turns it (e.g. from one of its marks to another).
            var body = ui.Find("BodyDimensions").GetComponent<BodyDimensionsPanel>();
            var avatar = Ui<RawImage>(body.transform, "Avatar");
            // DragHelper gets the panel that owns the avatar.
            avatar.gameObject.AddComponent<DragHelper>().panel = body;
            avatar.rectTransform.sizeDelta = new Vector2(400, 400);
            // The avatar is 400 wide, so its eleven ticks are 40 units apart.
            Ruler(avatar.rectTransform);
            // The timeline shows the loaded take's duration, and loads and plays the take last recorded.
            var recorder = ui.Find("Timeline/RecorderPanel");
            var fileTime = Ui<Filetime>(recorder, "FileTime");
            fileTime.filetimeTxt = fileTime.gameObject.AddComponent<Text>();
            var lastTake = Ui<PreloadRecording>(recorder, "PlayLastTake");
            // The last-take button reads the same activeRecording variable as the record button.
            lastTake.activeRecording = Ref<RecInfoReference, RecInfo, RecInfoVariable>(activeRecording);
            lastTake.gameObject.AddComponent<Button>().onClick.AddListener(lastTake.LoadLastRecordedFile);
        }

        // The hub panel's IP and port fields: the server IP moves the device IP and gateway to its subnet, and is
        // coloured by how it matches this computer's networks; a note shows while the port is one the studio
        // does not listen on.
        static void IpFields(Transform panel)
        {
            // The network config is read once, and its variables are handed out as references.
            var net = networkConfig.Value;
            // A change to the server IP is passed on to the device IP and gateway variables.
            panel.Find("ServerIP").gameObject.AddComponent<IPMatchSubnet>().slaves = new[] { net.deviceIp.variable, net.gateway.variable };
            var shown = Ui<TextFromString>(panel.Find("ServerIP"), "Text");
            shown.reference = net.serverIp;
            var colour = shown.gameObject.AddComponent<TextColorIP>();
            colour.availableNetworks = Asset<StudioStringData>("availableNetworks");
            // The list of this computer's addresses is refilled from a snapshot taken when this
            // runs, with each IP stored as its string.
            colour.availableNetworks.ResetRange(System.Array.ConvertAll(Networking.NetworkUtilities.GetIPaddresses(), ip => new StringValuable { value = ip.ToString() }));
            colour.targetGraphic = Ui<Image>(panel.Find("ServerIP"), "ReceiverType");
            (colour.RecieverTypeUnicast, colour.RecieverTypeBroadcast, colour.RecieverTypeError) = (new Sprite { name = "Unicast" }, new Sprite { name = "Broadcast" }, new Sprite { name = "Error" });
            var note = Ui<Text>(panel, "PortNotListened");
            note.text = "The studio does not listen on this port";
            var visibility = note.gameObject.AddComponent<StudioObjectVisibility>();
            (visibility.memorySettings, visibility.persistentSettings) = (new StudioObjectVisibility.MemoryVisibilitySetting[0], new StudioObjectVisibility.PersistentVisibilitySetting[0]);
            var outside = note.gameObject.AddComponent<CompareStateIntInListenPorts>();
            (outside.reference, outside.inverseLogic, visibility.visibleState) = (net.port, true, outside);
        }

        static void CreateQualitySettings(Transform ui, Transform header)
        {
            var q = Ui<QualitySettingsPanel>(ui, "QualitySettingsPanel");
            var p = q.transform;
            // Each selector's options are listed in the order the setter is meant to receive them
            // by index.
            q.vsyncInput = Select(p, "VSync", q.SetVSync, "Don't sync", "Every V blank", "Every second V blank");
            q.shadowsInput = Select(p, "Shadows", q.SetShadows, "Disable", "Hard only", "All");
            q.shadowResInput = Select(p, "ShadowResolution", q.SetShadowResolution, "Low", "Medium", "High", "Very high");
            q.shadowProjInput = Select(p, "ShadowProjection", q.SetShadowProjection, "Close fit", "Stable fit");
            q.anisotropicFilteringInput = Select(p, "AnisotropicFiltering", q.SetAnisotropicFiltering, "Disable", "Enable", "Force enable");
            q.blendWeightsInput = Select(p, "BlendWeights", q.SetBlendWeights, "1 bone", "2 bones", "4 bones");
            q.shadowCascInput = Select(p, "ShadowCascades", q.SetShadowCascades, "No cascades", "Two cascades", "Four cascades");
            q.antiAlizingInput = Select(p, "AntiAliasing", q.SetAntiAliasing, "Disabled", "2x", "4x");
            // Numeric settings use plain input fields, whose setters run when editing ends.
            q.shadowDistInput = Field(p, "ShadowDistance", q.SetShadowDistance);
            q.shadowNearPlaneOffsetInput = Field(p, "ShadowNearPlaneOffset", q.SetShadowNearPlaneOffset);
            q.asyncUploadBufferSizeInput = Field(p, "AsyncUploadBufferSize", q.SetAsyncUploadBufferSize);
            q.asyncUploadTimeSliceInput = Field(p, "AsyncUploadTimeSlice", q.SetAsyncUploadSliceInput);
            q.loadBiasInput = Field(p, "LodBias", q.SetLoadBias);
            q.masterTextureLimitInput = Field(p, "MasterTextureLimit", q.SetMasterTextureLimit);
            q.maximumLODLevelInput = Field(p, "MaximumLODLevel", q.SetMaximumLODLevelInput);
            q.maxQueuedFramesInput = Field(p, "MaxQueuedFrames", q.SetMaxQueuedFrames);
            q.particleRaycastBudgetInput = Field(p, "ParticleRaycastBudget", q.SetParticleRaycastBudget);
            q.pixelLightCountInput = Field(p, "PixelLightCount", q.SetPixelLightCount);
            q.billboardsFaceCameraPositionInput = Check(p, "BillboardsFaceCameraPosition", q.SetBillboardsFaceCameraPositionInput);
            q.realtimeReflectionProbesInput = Check(p, "RealtimeReflectionProbes", q.SetRealtimeReflectionProbes);
            q.softParticlesInput = Check(p, "SoftParticles", q.SetSoftParticles);
            q.softVegetationInput = Check(p, "SoftVegetation", q.SetSoftVegetation);
            Ui<Button>(p, "Close").onClick.AddListener(q.HidePanel);
            var navigator = q.gameObject.AddComponent<PanelNavigator>();
            navigator.panel = q;
            // Passing true includes Selectables on inactive children, so hidden controls are
            // listed too.
            navigator.selectables = q.GetComponentsInChildren<Selectable>(true);

            var open = Ui<Button>(header, "QualityBtn");
            Ui<Image>(open.transform, "Icon");
            open.gameObject.AddComponent<MenuButton>();
            // nameof gives "QualitySettingsPanel", which matches the panel's class name.
            open.gameObject.AddComponent<OpenPanelGeneric>().panelName = nameof(QualitySettingsPanel);
            open.gameObject.AddComponent<Tooltip>().tip = "Quality settings";
        }

        /// <summary>
        /// Builds a SelectInput with its options, label and Previous/Next buttons. Each change
        /// calls the setter, which takes no arguments.
        /// </summary>
        static SelectInput Select(Transform parent, string name, UnityAction set, params string[] options)
        {
            var s = Ui<SelectInput>(parent, name);
            s.options = options;
            s.label = Ui<Text>(s.transform, "Label");
            Ui<Button>(s.transform, "Previous").onClick.AddListener(s.Previous);
            Ui<Button>(s.transform, "Next").onClick.AddListener(s.Next);
            s.onChange.AddListener(set);
            return s;
        }

        static InputField Field(Transform parent, string name, UnityAction set)
        {
            var f = Ui<InputField>(parent, name);
            // The edited text is discarded, because the setter takes no argument.
            f.onEndEdit.AddListener(_ => set());
            return f;
        }

        static Toggle Check(Transform parent, string name, UnityAction set)
        {
            var t = Ui<Toggle>(parent, name);
            // The toggle's new value is discarded in the same way.
            t.onValueChanged.AddListener(_ => set());
            return t;
        }

        // The walkthrough: one step per target, each step a child named "<n>-<title>", its dots, the
        // buttons that step it (as generic actions), the header's button that starts it and the mask.
        static void CreateTutorial(Transform ui, Transform header)
        {
            var tutorial = Ui<TutorialPanel>(ui, "TutorialPanel");
            tutorial.gameObject.AddComponent<NoTip>();
            tutorial.gameObject.AddComponent<AnimateCanvasGroupAlpha>().duration = 0.3f;
            tutorial.panelContainer = Ui<RectTransform>(tutorial.transform, "Panels");
            tutorial.dotsContainer = Ui<RectTransform>(tutorial.transform, "Dots");
            tutorial.title = Ui<Text>(tutorial.transform, "Title");
            // Five steps: each has the path of its target under the UI root, its title and its
            // text.
            var steps = new (string target, string title, string text)[] {
                ("Header", "Welcome", "The studio shows your suit's actor live. This walkthrough points at what you need first."),
                ("Header/BtnApose", "Calibrate", "Stand in an A-pose and press this button: the suit calibrates when the countdown ends."),
                ("Timeline", "Record", "Record takes here, or press R."),
                ("Diagnostics", "Diagnostics", "Each live suit has a card here with its sensors, data mode and profile."),
                ("Header/LoginBtn", "Log in", "Log in to your account here.") };
            for (int i = 0; i < steps.Length; i++)
            {
                // Step panels are named by index and title, so the first is "0-Welcome" and the
                // last "4-Log in".
                var step = Ui<RectTransform>(tutorial.panelContainer, i + "-" + steps[i].title);
                Ui<Text>(step, "Text").text = steps[i].text;
                // One dot per step, named Dot0 to Dot4.
                Ui<Image>(tutorial.dotsContainer, "Dot" + i);
                var target = ui.Find(steps[i].target).gameObject.AddComponent<TutorialTarget>();
                // Each target is tagged with its step's index, so step 2 points at Timeline.
                target.tutorialStep = i;
            }
            Generic<TutorialPanel>(Ui<Button>(tutorial.transform, "Previous"), "PreviousStep");
            Generic<TutorialPanel>(Ui<Button>(tutorial.transform, "Next"), "NextStep");
            Generic<TutorialPanel>(Ui<Button>(tutorial.transform, "Close"), "HideWizard");
            // The header's TutorialBtn starts the walkthrough through TutorialPanel's StartWizard.
            Generic<TutorialPanel>(Ui<Button>(header, "TutorialBtn"), "StartWizard");
            var mask = Ui<TutorialMask>(ui, "TutorialMask");
            // The mask's RawImage gets a new material built from the UI/Default shader.
            mask.GetComponent<RawImage>().material = new Material(Shader.Find("UI/Default"));
        }
    }
}
