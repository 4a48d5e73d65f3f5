/*
 * Builds the project panels beneath the canvas: the dashboard with its recent projects and profile
 * heads, the take explorer with its row template and right-click menu, the body dimensions panel
 * with its measuring avatar and camera, the colour picker, the profile selector and the
 * default-profile prompt. The row and head templates go under one inactive holder, and copies made
 * from them call their own row methods through PersistentCall. Panels stay in step through named
 * event assets from Shared: every listener added for OnSelectSolution, or for OnStoreProfile,
 * OnDeleteProfile and OnNewProfile, hears the same event object. CreateProjectPanels needs the
 * header made earlier in CreatePanels, and it passes the head template and the dashboard's profile
 * view to the profile panels.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The projects' panels: the dashboard (new project, recent projects, profiles), the take explorer
    /// with its right-click menu, and the body profile panels (dimensions with its profile list and colour
    /// picker, profile selector, default profile prompt). The row and head templates are kept under an inactive holder, as prefabs are.
    /// </summary>
    public static partial class StudioStart
    {
        /// <summary>
        /// A RectTransform child returned as its GameObject, for fields that take a GameObject
        /// rather than a component.
        /// </summary>
        static GameObject Holder(Transform parent, string name) { return Ui<RectTransform>(parent, name).gameObject; }

        // A listener of the project opened (SolutionManager's OnSelectSolution), on that object.
        static void OnSolutionSelected(Component listener, UnityEngine.Events.UnityAction<Solution> response)
        {
            // Each call adds a new listener component; because Shared returns the same named
            // asset, all these listeners are attached to one OnSelectSolution event.
            var l = listener.gameObject.AddComponent<StudioEventListenerSolution>();
            l.Event = Shared<StudioEventSolution>("OnSelectSolution");
            l.Response.AddListener(response);
        }

        static partial void CreateProjectPanels(Transform ui)
        {
            var prefabs = Ui<RectTransform>(ui, "ProjectPrefabs");
            // Inactive, so the templates below are never shown and their Awake never runs; each
            // template keeps its own active flag on, so copies placed under an active list are
            // visible.
            prefabs.gameObject.SetActive(false);
            // This one head template is shared by the project rows, the dashboard profiles, the
            // body panel, the profile selector and the default-profile prompt.
            var head = Ui<ProfileHead>(prefabs, "ProfileHead");
            head.image = head.gameObject.AddComponent<Image>();
            head.nameTxt = Ui<Text>(head.transform, "Name");

            // The dashboard: open at the start until a project is opened.
            var dashboard = Ui<ProjectView>(ui, "Projects");
            dashboard.currentSolution = CurrentSolution();
            dashboard.projectName = Ui<InputField>(dashboard.transform, "Name");
            dashboard.newProject = Ui<NewProjectDropable>(dashboard.transform, "NewProject");
            dashboard.newProject.gameObject.AddComponent<Outline>();
            dashboard.newProject.profilesContainer = Ui<RectTransform>(dashboard.newProject.transform, "Profiles");
            Ui<Button>(dashboard.transform, "Create").onClick.AddListener(dashboard.CreateProject);
            // Chained assignment: the dashboard's recentProjects and the local recent are the same
            // view.
            var recent = dashboard.recentProjects = Ui<RecentProjectsView>(dashboard.transform, "Recent");
            recent.container = Ui<RectTransform>(recent.transform, "List");
            var row = recent.rowPrefab = Ui<ProjectRow>(prefabs, "ProjectRow");
            row.gameObject.AddComponent<Outline>();
            // The Button has to be on the row before PersistentCall, because PersistentCall's
            // Awake looks up the Button on a copy; the whole row then acts as a button that calls
            // SelectSolution on that copy.
            row.gameObject.AddComponent<Button>();
            var select = row.gameObject.AddComponent<PersistentCall>();
            (select.target, select.method) = (row, "SelectSolution");
            row.currentSolution = CurrentSolution();
            row.currentProjectFile = CurrentProjectFile();
            row.pathTxt = Ui<Text>(row.transform, "Name");
            row.dateTxt = Ui<Text>(row.transform, "Date");
            row.descrTxt = Ui<Text>(row.transform, "Takes");
            row.profilesContainer = Ui<RectTransform>(row.transform, "Profiles");
            row.headPrefab = head;
            // Open and Delete call OpenSolution and DeleteSolution on the row that contains them,
            // and on a copy they call that copy.
            Call(row.transform, "Open", row, "OpenSolution");
            Call(row.transform, "Delete", row, "DeleteSolution");
            var profiles = Ui<ProfileView>(dashboard.transform, "Profiles");
            profiles.headPrefab = head;
            profiles.container = Ui<RectTransform>(profiles.transform, "List");
            Ui<Button>(profiles.transform, "AddProfile").gameObject.AddComponent<BtnAddBodyProfile>();
            // A profile stored (renamed), deleted or added in the body panel's list shows here at once.
            foreach (var stored in new[] { "OnStoreProfile", "OnDeleteProfile", "OnNewProfile" })
            {
                // One listener component per event name, so the profiles object ends up carrying
                // three of them.
                var changed = profiles.gameObject.AddComponent<StudioEventListenerBodyModel>();
                changed.Event = Shared<StudioEventBodyModel>(stored);
                // The body model the event passes is ignored; the whole view is rebuilt.
                changed.Response.AddListener(_ => profiles.Refresh());
            }
            // Find only searches the canvas's direct children, so this depends on CreatePanels
            // having made "Header" first; without it Find returns null and this line throws.
            Ui<Button>(ui.Find("Header"), "ProjectsBtn").onClick.AddListener(dashboard.ShowPanel);

            // Both calls need the templates made above: the explorer uses the prefabs holder, and
            // the profile panels use the head template and the dashboard's profile view.
            CreateExplorer(ui, prefabs);
            CreateProfilePanels(ui, head, profiles);
        }

        static void CreateExplorer(Transform ui, Transform prefabs)
        {
            var explorer = Ui<ExplorerPanel>(ui, "Explorer");
            var t = explorer.transform;
            explorer.selectedFile = selectedFile;
            explorer.selectedDirectory = selectedDirectory;
            explorer.currentSolution = CurrentSolution();
            explorer.currentProjectFile = CurrentProjectFile();
            explorer.activeRecording = Ref<RecInfoReference, RecInfo, RecInfoVariable>(activeRecording);
            explorer.fileSearching = Asset<BoolVariable>("fileSearching");
            explorer.scroller = Ui<ScrollRect>(t, "Scroller");
            // The cast holds because Ui<T> always creates the child with a RectTransform.
            explorer.scrollerRect = (RectTransform)explorer.scroller.transform;
            explorer.scroller.gameObject.AddComponent<ExplorerScroller>();
            explorer.content = Ui<RectTransform>(explorer.scrollerRect, "Content");
            explorer.searchField = Ui<InputField>(t, "Search");
            // DoSearch runs on every change to the search text, not only when editing ends.
            explorer.searchField.onValueChanged.AddListener(explorer.DoSearch);
            // The lock: state 0 keeps the explorer shown, 1 lets it hide when the mouse leaves it.
            var lockBtn = explorer.browserLockBtn = Ui<ToggleButton>(t, "Lock");
            lockBtn.bgImg = lockBtn.gameObject.AddComponent<Image>();
            // Two states, which match the 0 and 1 described above; each is given empty arrays, so
            // neither state has silent triggers or generic actions.
            for (int i = 0; i < 2; i++)
                lockBtn._states.Add(new ToggleButton.ToggleState { silentStateTrigger = new CompareState[0], onActivateGeneric = new GenericAction[0] });
            lockBtn.OnChange.AddListener(explorer.ToggleLock);
            // A click calls Toggle, which moves to the other state; OnChange then hands that
            // change to the explorer's ToggleLock.
            lockBtn.gameObject.AddComponent<Button>().onClick.AddListener(lockBtn.Toggle);
            Ui<Button>(t, "ExportFolder").onClick.AddListener(explorer.OpenExportFolder);
            OnSolutionSelected(explorer, explorer.OnSolutionSelected);

            var r = Ui<ExplorerRow>(prefabs, "TakeRow");
            // The explorer keeps the take row template as a GameObject, while the typed
            // ExplorerRow is filled in below.
            explorer.rowPrefab = r.gameObject;
            r.selectedFile = Ref<StringReference, string, StringVariable>(selectedFile);
            r.selectedDirectory = Ref<StringReference, string, StringVariable>(selectedDirectory);
            r.currentSolution = CurrentSolution();
            r.currentProjectFile = CurrentProjectFile();
            r.highlighter = r.gameObject.AddComponent<Image>();
            r.spacer = Ui<RectTransform>(r.transform, "Spacer");
            r.expandContainer = Ui<RectTransform>(r.transform, "Expand");
            r.openFolderIndicatorContainer = Holder(r.expandContainer, "Folder");
            // A button inside the Folder holder that calls ToggleOpenFolder on its own row; its
            // Image is taken if present and added otherwise.
            var open = Call(r.openFolderIndicatorContainer.transform, "OpenFolder", r, "ToggleOpenFolder");
            r.openFolderButton = open.GetComponent<Image>() ?? open.gameObject.AddComponent<Image>();
            r.pathTxt = Ui<Text>(r.expandContainer, "Name");
            r.infoTxt = Ui<Text>(r.expandContainer, "Info");
            r.renameField = Ui<InputField>(r.expandContainer, "Rename");
            // The rename field stays hidden until a rename begins, and finishing the edit calls
            // FinishRename on the row.
            r.renameField.gameObject.SetActive(false);
            Listen(r.renameField, "onEndEdit", r, "FinishRename");
            r.sameNameErrorOutline = r.renameField.gameObject.AddComponent<Outline>();
            r.sameNameErrorPanel = Holder(r.transform, "SameNameError");
            r.sameNameErrorMessage = Ui<Text>(r.sameNameErrorPanel.transform, "Text");
            Call(r.sameNameErrorPanel.transform, "Close", r, "CloseSameNameError");
            // The same-name error panel starts hidden; its Close button calls CloseSameNameError
            // on the row.
            r.sameNameErrorPanel.SetActive(false);
            r.recIndicator = Holder(r.transform, "Recording");
            r.playbackIndicator = Ui<Image>(r.transform, "Playing");
            r.folderIndicatorsContainer = Holder(r.transform, "FolderIndicators");
            var folders = r.folderIndicatorsContainer.transform;
            (r.folderIndicator, r.exportIndicator, r.sceneIndicator, r.projectIndicator) = (Holder(folders, "Folder"), Holder(folders, "Export"), Holder(folders, "Scene"), Holder(folders, "Project"));
            r.fileIndicatorsContainer = Holder(r.transform, "FileIndicators");
            (r.fileIndicator, r.fbxIndicator) = (Holder(r.fileIndicatorsContainer.transform, "Take"), Holder(r.fileIndicatorsContainer.transform, "Fbx"));

            var menu = Ui<RightClickExplorerOptions>(ui, "ExplorerMenu");
            // A local helper that adds a named button to the menu and connects its click to the
            // given menu method.
            Button Item(string name, UnityEngine.Events.UnityAction action)
            {
                var b = Ui<Button>(menu.transform, name);
                b.onClick.AddListener(action);
                return b;
            }
            menu.loadRecordingButton = Item("Load", menu.LoadRecording);
            menu.unloadRecordingButton = Item("Unload", menu.UnloadRecording);
            menu.exportButton = Item("Export", menu.Export);
            menu.renameButton = Item("Rename", menu.Rename);
            // The field names speak of scenes, but the button is named NewFolder and calls
            // menu.NewFolder.
            menu.newSceneButton = Item("NewFolder", menu.NewFolder);
            menu.newSceneText = Ui<Text>(menu.newSceneButton.transform, "Text");
            menu.openFolderButton = Item("ShowInExplorer", menu.ShowInExplorer);
            menu.deleteButton = Item("Delete", menu.Delete);
        }

        static void CreateProfilePanels(Transform ui, ProfileHead head, ProfileView dashboardProfiles)
        {
            // The avatar the dimensions panel shows and measures, with its own camera.
            var avatar = Rig("ProfileAvatar", ui.parent);
            var helper = avatar.AddComponent<DimensionHelper>();
            helper.scaleAvatar = avatar.AddComponent<ScaleAvatar>();
            helper.pivot = avatar.transform;
            // The camera is placed under the canvas's parent, the studio object, rather than on
            // the canvas.
            helper.cam = Child<Camera>(ui.parent, "ProfileCamera");
            // This sets the world position after parenting, so the parent's transform does not
            // move the camera; with no rotation set, it looks along +z from 1 unit up and 3 units
            // back.
            helper.cam.transform.position = new Vector3(0, 1f, -3f);

            var body = Ui<BodyDimensionsPanel>(ui, "BodyDimensions");
            var t = body.transform;
            // The helper and the panel each keep a reference to the other, and the panel also
            // holds the dashboard's profile view and the head template.
            helper.panel = body;
            body.helper = helper;
            body.profileView = dashboardProfiles;
            body.profilePrefab = head.gameObject;
            body.headerText = Ui<Text>(t, "Header");
            body.selectedProfileTxt = Ui<Text>(t, "Profile");
            body.suitnameTxt = Ui<Text>(t, "Suit");
            // Chained assignment: nameField and suitProfileTxt are one InputField; when editing
            // ends it is passed to setBufferedName.
            body.nameField = body.suitProfileTxt = Ui<InputField>(t, "Name");
            body.nameField.onEndEdit.AddListener(_ => body.setBufferedName(body.nameField));
            body.nameErrorOutline = body.nameField.gameObject.AddComponent<Outline>();
            body.nameErrorIndicator = Holder(t, "NameError");
            body.nameErrorText = Ui<Text>(body.nameErrorIndicator.transform, "Text");
            Ui<Button>(body.nameErrorIndicator.transform, "Edit").onClick.AddListener(body.EditProfileByName);
            Ui<Button>(body.nameErrorIndicator.transform, "Cancel").onClick.AddListener(body.CancelProfileNameError);
            var dims = Ui<RectTransform>(t, "Dimensions");
            // One field per BodyModel.Dimension value from 0 to 8, each named after its enum
            // value, for example (BodyModel.Dimension)0 by that value's name; a dimension valued 9
            // or more would have no field, and Field would throw IndexOutOfRangeException for it.
            var fields = new BodyInputField[9];
            for (int i = 0; i < fields.Length; i++)
            {
                var f = fields[i] = Ui<BodyInputField>(dims, ((BodyModel.Dimension)i).ToString());
                f.dimension = (BodyModel.Dimension)i;
                f.bodypanel = body;
                f.input = Ui<InputField>(f.transform, "Input");
                f.check = Ui<Image>(f.transform, "Check");
            }
            InputField Field(BodyModel.Dimension d) { return fields[(int)d].input; }
            var color = Ui<Image>(t, "Color");
            color.gameObject.AddComponent<Button>().onClick.AddListener(body.ChangeProfileColor);
            // BodyInput holds the same nine InputField objects as the array, once as _fields and
            // once more by dimension.
            body.localInput = new BodyDimensionsPanel.BodyInput
            {
                _fields = fields, colorImg = color,
                _totalHeight = Field(BodyModel.Dimension.TotalHeight), _shoulderHeight = Field(BodyModel.Dimension.ShoulderHeight),
                _hipHeight = Field(BodyModel.Dimension.HipHeight), _hipWidth = Field(BodyModel.Dimension.HipWidth),
                _shoulderWidth = Field(BodyModel.Dimension.ShoulderWidth), _armSpan = Field(BodyModel.Dimension.ArmSpan),
                _ankleHeight = Field(BodyModel.Dimension.AnkleHeight), _footLength = Field(BodyModel.Dimension.FootLength),
                _heelOffset = Field(BodyModel.Dimension.HeelOffset),
            };
            body.heightErrorOutline = Field(BodyModel.Dimension.TotalHeight).gameObject.AddComponent<Outline>();
            var navigator = body.gameObject.AddComponent<PanelNavigator>();
            // This collects only the InputFields that exist now: Name and the nine dimension
            // inputs, Name first. The rename field that ProfileList adds later is not in the list.
            navigator.selectables = body.GetComponentsInChildren<InputField>(true);
            body.colorPickerPosition = Ui<RectTransform>(t, "ColorPickerPosition");
            body.loader = Holder(t, "Loader");
            body.overlayFill = Holder(t, "Overlay");
            body.ruller = Ui<UIRuller>(t, "Ruler");
            // The ruler draws from the profile camera made above.
            body.ruller.renderTextureCamera = helper.cam;
            // A local helper that makes a named SuccessButton carrying its own Button and wires
            // the click; both the wrapper and its Button are stored on the panel.
            SuccessButton Success(string name, UnityEngine.Events.UnityAction action)
            {
                var s = Ui<SuccessButton>(t, name);
                s.button = s.gameObject.AddComponent<Button>();
                s.button.onClick.AddListener(action);
                return s;
            }
            body.SaveSuccesButton = Success("Save", body.SaveBufferedProfile);
            body.SaveButton = body.SaveSuccesButton.button;
            body.ApplySuccessToSuitButton = Success("Apply", body.ApplyBodyDimensions);
            body.ApplyToSuitButton = body.ApplySuccessToSuitButton.button;
            body.SaveAsButton = Ui<Button>(t, "SaveAs");
            body.SaveAsButton.onClick.AddListener(body.SaveBufferedProfileAsNew);
            Ui<Button>(t, "Close").onClick.AddListener(() => body.HidePanel(false));
            // ProfileList must run first because it sets body.profileSelectorView; the next line
            // binds the delegate to that object at once, and a null target would throw.
            ProfileList(body);
            Ui<Button>(t, "ShowProfiles").onClick.AddListener(body.profileSelectorView.ToggleProfileOptions);
            // The close prompt has three choices: Save stores the buffered profile, Discard hides
            // the body panel with true, and Cancel hides only the prompt.
            var confirm = body.confirmClosePop = Ui<ConfirmPanel>(t, "ConfirmClose");
            confirm.settings.IgnoreBlocking = true;   // opens over the body panel
            confirm.apply = Ui<Button>(confirm.transform, "Save");
            confirm.apply.onClick.AddListener(body.SaveBufferedProfile);
            confirm.close = Ui<Button>(confirm.transform, "Discard");
            confirm.close.onClick.AddListener(() => body.HidePanel(true));
            confirm.cancel = Ui<Button>(confirm.transform, "Cancel");
            confirm.cancel.onClick.AddListener(() => confirm.HidePanel(true));

            CreateColorPicker(ui);

            // The profiles of a live suit (opened from its diagnostics card): pick one, then apply or edit it.
            var selector = Ui<PanelProfileSelector>(ui, "ProfileSelector");
            // The selector's ProfileView sits on the selector's own object and shares the head
            // template, with dragging turned off.
            selector.profileview = selector.gameObject.AddComponent<ProfileView>();
            selector.profileview.headPrefab = head;
            selector.profileview.draggable = false;
            selector.profileview.container = Ui<RectTransform>(selector.transform, "Profiles");
            // The long-press options start hidden; they hold Apply, which calls ApplyToSuit, and
            // Edit, which opens the body dimensions panel.
            selector.longPressContainer = Ui<StudioPanel>(selector.transform, "Options");
            selector.longPressContainer.settings.IgnoreBlocking = true;   // opens over its open selector
            Ui<Button>(selector.longPressContainer.transform, "Apply").onClick.AddListener(selector.ApplyToSuit);
            Ui<Button>(selector.longPressContainer.transform, "Edit").onClick.AddListener(selector.OpenBodyDimensionsPanel);
            selector.longPressContainer.gameObject.SetActive(false);
            Ui<Button>(selector.transform, "Add").onClick.AddListener(selector.addProfile);

            // The prompt beside a live suit still on the default profile: the project's default profiles.
            var prompt = Ui<DefaultProfilePanel>(ui, "DefaultProfile");
            prompt.currentSolution = CurrentSolution();
            prompt.currentProjectFile = CurrentProjectFile();
            prompt.heading = Ui<Text>(prompt.transform, "Heading");
            prompt.profileContainer = Ui<RectTransform>(prompt.transform, "Profiles");
            prompt.profileHead = head;
            var other = Ui<Button>(prompt.transform, "Other");
            other.onClick.AddListener(prompt.OpenBodyDimensionPanel);
            prompt.otherProfile = Ui<Text>(other.transform, "Text");
            Ui<Button>(prompt.transform, "Skip").onClick.AddListener(prompt.SkipActor);
            // The prompt is refreshed through the same OnSelectSolution event that the explorer
            // listens to.
            OnSolutionSelected(prompt, prompt.OnSelectSolution);
        }

        // The body panel's list of the stored profiles (closed at start): a row each, picked by a click, with
        // Rename and Delete; New adds a profile and opens its row for renaming. The row template sits in the list.
        static void ProfileList(BodyDimensionsPanel body)
        {
            // A chained assignment sets body.profileSelectorView and the local select to one
            // ProfileSelect; the next line likewise sets both profileSelector and options to its
            // GameObject.
            var select = body.profileSelectorView = Ui<ProfileSelect>(body.transform, "ProfileOptions");
            body.profileSelector = select.options = select.gameObject;
            select.scroller = Ui<ScrollRect>(select.transform, "Scroller");
            select.container = Ui<RectTransform>(select.scroller.transform, "Content");
            var row = select.rowPrefab = Ui<ProfileOption>(select.container, "ProfileOption");
            // As with the project rows, the Button is added before PersistentCall, so that a click
            // on a copied option calls SelectProfile on that copy.
            row.gameObject.AddComponent<Button>();
            var pick = row.gameObject.AddComponent<PersistentCall>();
            (pick.target, pick.method) = (row, "SelectProfile");
            row.nameTxt = Ui<Text>(row.transform, "Name");
            row.renameField = Ui<InputField>(row.transform, "NewName");
            // Hidden until Rename is used; when editing ends, FinishRename is called on the row.
            row.renameField.gameObject.SetActive(false);
            Listen(row.renameField, "onEndEdit", row, "FinishRename");
            Call(row.transform, "Rename", row, "Rename");
            Call(row.transform, "Delete", row, "Delete");
            // Listeners run in the order they were added, so New first creates the profile and
            // then resets the options.
            var add = Ui<Button>(select.transform, "New");
            add.onClick.AddListener(select.CreateProfile);
            add.onClick.AddListener(select.ResetOptions);
            // This listener shares the OnNewProfile asset with the dashboard's third listener, so
            // one new profile updates both lists.
            var added = select.gameObject.AddComponent<StudioEventListenerBodyModel>();
            added.Event = Shared<StudioEventBodyModel>("OnNewProfile");
            added.Response.AddListener(select.OnNewProfile);
            // The list starts closed; ShowProfiles opens and closes it through
            // ToggleProfileOptions.
            select.gameObject.SetActive(false);
        }

        // The colour picker (ColorPicker.I) a profile's Color opens: a button per preset colour.
        static void CreateColorPicker(Transform ui)
        {
            var picker = Ui<Jalvorix.Studio.ColorPicker>(ui, "ColorPicker");
            picker.settings.IgnoreBlocking = true;   // opens over the body panel
            picker.rawImg = Ui<Image>(picker.transform, "Palette");
            picker.picker = Ui<Image>(picker.rawImg.transform, "Picker").rectTransform;
            // Five presets, so the picker gets five buttons, named Color0 to Color4.
            var presets = new[] { Jalvorix.Colors.Red, Jalvorix.Colors.Green, Jalvorix.Colors.Yellow, Jalvorix.Colors.Orange, Jalvorix.Colors.LightGrey };
            picker.colorOptions = new ColorOption[presets.Length];
            for (int i = 0; i < presets.Length; i++)
            {
                var button = Ui<Button>(picker.transform, "Color" + i);
                // The loop variable is copied so each lambda keeps its own number; for example
                // Color2 calls SelectColor(2), which is the Yellow entry at index 2.
                int index = i;
                button.onClick.AddListener(() => picker.SelectColor(index));
                // Each option pairs the button's Image, added if the button has none, with its
                // preset colour, at the same index SelectColor receives.
                picker.colorOptions[i] = new ColorOption { img = button.GetComponent<Image>() ?? button.gameObject.AddComponent<Image>(), color = presets[i] };
            }
        }
    }
}
