/*
 * Edits body-dimension profiles for a suit actor through form fields that map to BodyModel
 * dimensions. The profile picked for editing stays untouched while every edit goes to a cloned
 * buffer: input fields, the color picker and the name field write into the buffer, and SetValues
 * pushes it back to the fields and the preview avatar. UpdateButtons compares buffer and selection
 * to enable saving, and HidePanel asks for confirmation while they differ. Saving copies the
 * buffer into the stored profile or adds it to the store, and applying sends the buffer's body to
 * a live actor or writes it into the current recording's metadata file.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Studio;
using PanelRegionManager;

using Jalvorix.Studio.Model;

namespace Jalvorix.Smartsuit.Studio
{

    public class BodyDimensionsPanel : StudioPanel
    {

        StoreBodyModel profilesStore;

        /// <summary>
        /// Set in Awake. The static ApplyBodyDimensions and the live-apply path reach setBody and
        /// the success button through it.
        /// </summary>
        public static BodyDimensionsPanel I;



        public SmartsuitStudioActor actor; //Actor that is being modified by this panel. Can be null
        public BodyModel bufferProfile; //Copy that will be edited with latest values
        public BodyModel selectedProfile; //Profile selected for editing. Reference to one stored in store.
        public bool bufferIsDifferent;

        public Text selectedProfileTxt;

        public Text headerText;

        public InputField suitProfileTxt;
        public InputField nameField;

        public GameObject loader;

        public DimensionHelper helper;
        /// <summary>
        /// The preview avatar comes from helper, so helper must be assigned, or found in Start,
        /// before SetValues applies values to the avatar.
        /// </summary>
        public ScaleAvatar scaleAvatar
        {
            get
            {
                return helper.scaleAvatar;
            }
        }



        public RectTransform colorPickerPosition;

        public GameObject overlayFill;

        /// <summary>
        /// Used both to display buffer dimensions in the fields and to parse typed text back in
        /// setLengthof.
        /// </summary>
        public Units.UnitType units = Units.UnitType.Centimeter;
        public Button SaveButton;
        public SuccessButton SaveSuccesButton;
        public Button SaveAsButton;

        public Button ApplyToSuitButton;
        public SuccessButton ApplySuccessToSuitButton;
        public float applyAlphaWhenNoSuit = 0.1f;

        public GameObject nameErrorIndicator;
        public Text nameErrorText;
        public Outline nameErrorOutline;
        public Outline heightErrorOutline;

        public UIRuller ruller;

        public ConfirmPanel confirmClosePop;

        public float showTime = 1f;
        public iTween.EaseType showEase;

        public ProfileView profileView;
        public Color DashBoardColor;

        public BodyDimensionsPanel()
        {
            DashBoardColor = Color.black;
        }


        /// <summary>
        /// Groups the inputs of one form. localInput edits the buffer, and suitInput supplies the
        /// values read by CopyDimensionsFromSuit. Being a struct it is copied when passed to
        /// SetValues, but the copy refers to the same UI objects.
        /// </summary>
        [System.Serializable]
        public struct BodyInput
        {
            public InputField _totalHeight;
            public InputField _shoulderHeight;
            public InputField _hipHeight;
            public InputField _hipWidth;
            public InputField _shoulderWidth;
            public InputField _armSpan;
            public InputField _ankleHeight;
            public InputField _footLength;
            public InputField _heelOffset;

            public BodyInputField[] _fields;
            public Image colorImg;

            /// <summary>
            /// Linear search for the first field bound to the dimension. It returns null when none
            /// is bound, so setLengthof needs a field for every dimension it is called with.
            /// </summary>
            public BodyInputField field(BodyModel.Dimension dimension)
            {
                for (int i = 0; i < _fields.Length; i++)
                {
                    if (_fields[i].dimension == dimension)
                    {
                        return _fields[i];
                    }
                }
                return null;
            }

            /// <summary>
            /// True when any field's input has keyboard focus. DimensionHighlighter checks this so
            /// that hovering does not take the highlight from a focused field.
            /// </summary>
            public bool hasFocus()
            {
                for (int i = 0; i < _fields.Length; i++)
                {
                    if (_fields[i].input.isFocused)
                    {
                        return true;
                    }

                }
                return false;
            }
        }

        /// <summary>
        /// Writes the body into the actor's ScaleAvatar model, refreshes the avatar and shows the
        /// body's profile name in the suit profile field.
        /// </summary>
        public void setBody(SmartsuitActor in_actor, Body body)
        {
            Debug.Log("setting body " + body.ProfileName + " on " + in_actor.name);
            BodyModel profile = new BodyModel();
            profile.body = body;

            in_actor.GetComponent<ScaleAvatar>().AvatarBodyModel.body = body;
            in_actor.GetComponent<ScaleAvatar>().Refresh();

            suitProfileTxt.text = body.ProfileName;
        }

        /// <summary>
        /// The picker opens at colorPickerPosition. Its callback sets the buffer color, re-renders
        /// the fields and avatar, and rechecks the buttons.
        /// </summary>
        public void ChangeProfileColor()
        {
            Panel_ColorPicker.ShowPanel(colorPickerPosition, (c) =>
            {
                bufferProfile._Color = c;
                StartCoroutine(SetValues(localInput, bufferProfile));

                UpdateButtons();
            });
        }

        /// <summary>
        /// True while the buffer differs from the selected profile. It drives the save buttons and
        /// the close confirmation in HidePanel.
        /// </summary>
        public bool BufferedChanged
        {
            get
            {
                return bufferProfile.IsDifferentFrom(selectedProfile);

            }
        }


        void Awake()
        {
            I = this;
        }

        // Use this for initialization
        void Start()
        {
            // Runs the base panel setup before this panel resets its own UI state.
            base.Start();

            // Store holding all saved profiles. Every name check and every save goes through it.
            profilesStore = StoreWarehouse.Get<StoreBodyModel>();


            loader.SetActive(false);
            nameErrorIndicator.SetActive(false);
            nameErrorOutline.enabled = false;
            overlayFill.SetActive(false);

            // Falls back to the first DimensionHelper in the scene. The ruler's camera below comes
            // from it, so one must exist.
            if (helper == null)
            {
                helper = FindObjectOfType<DimensionHelper>();
            }
            confirmClosePop.HidePanel();
            // Forced, so the unsaved-changes check in HidePanel is skipped at startup.
            HidePanel(true);
            ruller.renderTextureCamera = helper.cam;
        }



        public BodyInput localInput;
        public BodyInput suitInput;
        public Text suitnameTxt;

        /// <summary>
        /// Keeps the given profile as the reference and edits a clone, so the stored profile only
        /// changes on save. p must not be null.
        /// </summary>
        public void SetProfile(BodyModel p)
        {
            selectedProfile = p;
            bufferProfile = p.Clone();
            StartCoroutine(SetValues(localInput, bufferProfile));
            selectedProfileTxt.text = p.name;
        }

        /// <summary>
        /// Flags a duplicate or empty name in the UI but still takes the text into the buffer, so
        /// the buttons reflect it.
        /// </summary>
        public void setBufferedName(InputField field)
        {
            ValidateNameExistance(field.text, true);
            bufferProfile.name = field.text;
            UpdateButtons();
        }

        public PanelHook profileSelectorHook;
        public PanelHook diagnosticsHook;
        public PanelHook dashboardHook;

        /// <summary>
        /// Returns false if a stored profile other than selectedProfile has this name, or if the
        /// name is empty. Renaming the selected profile "Tall" to "Tall" passes, because the only
        /// match is the selection itself. withAlert decides whether the error UI changes, and only
        /// the duplicate case turns on the indicator.
        /// </summary>
        public bool ValidateNameExistance(string name, bool withAlert)
        {
            Debug.LogError("Validaitng: " + name);

            if (profilesStore.profiles.OtherProfileWithSameName(name, selectedProfile) != null)
            {
                Debug.LogError("Cannot save this. A profile with the same name already exists.");

                if (withAlert)
                {
                    nameErrorIndicator.SetActive(true);
                    nameErrorOutline.enabled = true;
                    nameErrorText.text = name + " already exists. Do you want to edit this profile?";

                }
                return false;

            }
            else if (name == string.Empty)
            {
                if (withAlert)
                {
                    nameErrorOutline.enabled = true;
                    nameErrorText.text = "Profile needs a name.";
                }
                return false;
            }

            Debug.LogError("Name validated correctly");

            if (withAlert)
            {
                nameErrorIndicator.SetActive(false);
                nameErrorOutline.enabled = false;

            }

            return true;
        }

        /// <summary>
        /// Answers the duplicate-name prompt by selecting the stored profile with that name.
        /// Revalidating then passes, because that profile is now the selection, and this clears the
        /// alert.
        /// </summary>
        public void EditProfileByName()
        {
            SetProfile(profilesStore.profiles.GetProfileByName(nameField.text));
            ValidateNameExistance(nameField.text, true);
        }

        public void CancelProfileNameError()
        {
            nameErrorIndicator.SetActive(false);
        }

        /// <summary>
        /// Empty or duplicate names stop the save before anything is stored.
        /// </summary>
        public void SaveBufferedProfile()
        {
            if (bufferProfile.name == string.Empty)
            {
                return;
            }
            Debug.Log("Save Profile" + bufferProfile.name);


            if (ValidateNameExistance(bufferProfile.name, true) == false)
            {
                Debug.LogError("Failed to save... name issues");
                return;
            }
            else
            {

                nameErrorIndicator.SetActive(false);
                nameErrorOutline.enabled = false;
                heightErrorOutline.enabled = false;
                nameErrorIndicator.SetActive(false);

            }

            // An existing profile is updated in place, so other references to it stay valid. A new
            // profile is added as the buffer object itself.
            if (profilesStore.profiles.Contains(selectedProfile))
            {
                Debug.Log("Saving profiles");
                selectedProfile.CopyFrom(bufferProfile);
                profilesStore.Store(selectedProfile);
                profileView.Refresh();
                SaveSuccesButton.FinishedProcess();

            }
            else
            {
                Debug.Log("Adding profile since it was missing in solution");
                profilesStore.Add(bufferProfile);
                selectedProfile = bufferProfile;
                profileView.Refresh();
                SaveSuccesButton.FinishedProcess();
            }


            // After Add the selection and the buffer are the same object. Recloning separates them
            // again, so BufferedChanged stays false until the next edit.
            bufferProfile = bufferProfile.Clone();

            confirmClosePop.HidePanel();

            UpdateButtons();
        }

        /// <summary>
        /// Adds the buffer as a new profile unless another profile already has its name. An
        /// existing profile can only be overwritten through SaveBufferedProfile.
        /// </summary>
        public void SaveBufferedProfileAsNew()
        {
            if (bufferProfile.name == string.Empty)
            {
                return;
            }

            // Only the buffer itself is excluded. Save As on an unrenamed clone of "Tall"
            // therefore finds the stored "Tall" and is refused, so a new name is needed.
            var otherProfile = profilesStore.profiles.OtherProfileWithSameName(bufferProfile.name, bufferProfile);
            if (otherProfile == null)
            {
                nameErrorIndicator.SetActive(false);
                heightErrorOutline.enabled = false;
                nameErrorOutline.enabled = false;
                Debug.Log("Save As Profile" + bufferProfile.name);

                profilesStore.Add(bufferProfile);
                selectedProfile = bufferProfile;
                bufferProfile = bufferProfile.Clone();

                profileView.Refresh();

            }
            else
            {
                Debug.LogWarning("Writing to other profile through save as not allowed.");
            }

            UpdateButtons();
        }

        /// <summary>
        /// Waits to the end of the frame, then writes each dimension of body into the form's fields
        /// in the current units and shows its color. It can also copy dimensions and color into the
        /// preview avatar and refresh it. The suit profile text reads bufferProfile at that moment,
        /// not body.
        /// </summary>
        IEnumerator SetValues(BodyInput bodyInput, BodyModel body, bool applyToScaleAvatar = true)
        {

            yield return new WaitForEndOfFrame();
            for (int i = 0; i < bodyInput._fields.Length; i++)
            {
                bodyInput._fields[i].SetValue(body.getDimension(bodyInput._fields[i].dimension), units);
            }

            bodyInput.colorImg.color = body._Color;

            if (colordebug)
            {
                colordebug.text = Jalvorix.Studio.ColorPicker.HexOfColor(body._Color);
            }

            if (applyToScaleAvatar)
            {

                // Casts indices 0 to 8 to Dimension, so the enum's first nine values must be the
                // editable dimensions.
                for (int i = 0; i < 9; i++)
                {
                    BodyModel.Dimension dimension = (BodyModel.Dimension)i;
                    scaleAvatar.AvatarBodyModel.setDimension(dimension, body.getDimension(dimension));
                }
                scaleAvatar.AvatarBodyModel._Color = body._Color;
                scaleAvatar.Refresh();
            }

            suitProfileTxt.text = bufferProfile.name;
        }





        public InputField colordebug;









        #region Show/HidePanel

        /// <summary>
        /// keepActor reuses the actor currently being edited; otherwise the panel opens with no
        /// actor.
        /// </summary>
        public void ShowPanel(BodyModel profile, bool keepActor, int placement = 1)
        {
            ShowPanel(keepActor ? actor : null, profile, placement);
        }

        public void ShowPanel(SmartsuitActor actor, BodyModel profile, int placement = 1)
        {
            // The cast throws InvalidCastException if actor is not a SmartsuitStudioActor.
            ShowPanel((SmartsuitStudioActor)actor, profile, placement);
        }



        /// <summary>
        /// A null profile means creating one: the header changes, a blank BodyModel is edited, and
        /// keyboard navigation starts at the first selectable. Inside the dashboard the actor is
        /// dropped and the panel becomes modal on DashBoardColor; elsewhere it is transparent and
        /// lets clicks through.
        /// </summary>
        public void ShowPanel(SmartsuitStudioActor actor, BodyModel profile, int placement = 1)
        {
            suitnameTxt.text = string.Empty;
            this.actor = actor;

            bool outsideProfile = profile == null;

            headerText.text = outsideProfile ? "Create profile" : "Edit profile";

            if (isInDashboard)
            {
                this.actor = null;
                settings.blockClicksBehind = true;
                settings.background = DashBoardColor;
            }
            else
            {
                if (this.actor == null)
                {
                    Debug.Log("actor missing");
                }
                settings.blockClicksBehind = false;
                settings.background = Color.clear;
            }

            // Shows only when inactive, so reopening an open panel does not re-clear the error
            // indicators.
            if (!gameObject.activeSelf)
            {
                ShowPanel();
            }


            if (profile == null)
            {
                profile = new BodyModel();
            }

            StartCoroutine(SetValues(localInput, bufferProfile));

            SetProfile(profile);
            ApplySuccessToSuitButton.ResetProcess();

            UpdateButtons();

            if (outsideProfile)
            {
                PanelNavigator navigator = GetComponent<PanelNavigator>();
                if (navigator)
                {
                    navigator.Deselect();
                    navigator.select(0);
                }
            }
        }

        /// <summary>
        /// Placement 1 gives the modal dashboard look; any other value makes the panel transparent
        /// and click-through.
        /// </summary>
        public void FixPosition(int placement = 1)
        {



            if (placement == 1) //show default
            {
                settings.blockClicksBehind = true;
                settings.background = DashBoardColor;

            }
            else
            {
                settings.blockClicksBehind = false;
                settings.background = Color.clear;
            }
        }

        public override void Buzz()
        {

        }

        /// <summary>
        /// Dashboard mode is inferred from whether the project view singleton is active and
        /// enabled.
        /// </summary>
        protected bool isInDashboard
        {
            get
            {
                return ProjectView.I.isActiveAndEnabled;
            }
        }

        public bool EditingExistingProfile
        {
            get
            {
                return profilesStore.profiles.Contains(selectedProfile);
            }
        }

        /// <summary>
        /// Clears name errors left from the previous session and hides the profile selector, so the
        /// two panels are not shown together.
        /// </summary>
        public override void ShowPanel()
        {
            base.ShowPanel();


            nameErrorIndicator.SetActive(false);
            nameErrorOutline.enabled = false;

            PanelProfileSelector.I.HidePanel();


        }

        /// <summary>
        /// With an actor, loads the stored profile matching its hub ID. Without one, it loads the
        /// first stored profile, or the default profile when the store is empty.
        /// </summary>
        public void ShowPanel(SmartsuitStudioActor actor, int placement = 1)
        {
            Debug.Log("Selected profile is : " + bufferProfile.name);



            suitnameTxt.text = (actor == null ? string.Empty : actor.HubID);

            this.actor = actor;
            ShowPanel();
            StartCoroutine(SetValues(localInput, bufferProfile));

            if (actor)
            {
                SetProfile(profilesStore.FindSameProfile(actor.HubID));
            }
            else
            {
                if (profilesStore.profiles.Count > 0)
                {
                    SetProfile(profilesStore.profiles.Data[0]);
                }
                else
                {
                    SetProfile(BodyModel.Default());
                }
            }

            UpdateButtons();

        }

        public void ShowProfileOption()
        {
            profileSelector.SetActive(!profileSelector.activeSelf);
        }



        public void HideProfileOption()
        {
            profileSelector.SetActive(false);
        }

        /// <summary>
        /// Unless forced, unsaved buffer changes keep the panel open and show the confirmation
        /// popup instead. A forced hide closes it and leaves the unsaved changes unapplied.
        /// </summary>
        public override void HidePanel(bool force = false)
        {
            Debug.Log("Hide " + name);
            if (!force && BufferedChanged)
            {

                Debug.LogWarning("Confirm Close.");

                confirmClosePop.ShowPanel();

            }
            else
            {

                overlayFill.SetActive(false);

                confirmClosePop.HidePanel();
                base.HidePanel();

                if (PanelProfileSelector.I)
                {
                    PanelProfileSelector.I.HidePanel();
                }
            }
        }

        #endregion



        public GameObject profileSelector;


        /// <summary>
        /// A live actor receives the buffer's body asynchronously; the loader and the success
        /// button track the request, and setBody updates the avatar on success. Otherwise the body
        /// is set locally, a clone of the buffer is stored for the actor's hub ID in the current
        /// metadata file, and that file is saved to the recording's path. actor must be set.
        /// </summary>
        public void ApplyBodyDimensions()
        {



            Body body = bufferProfile.body;
            if (actor.isLive)
            {
                loader.SetActive(true);
                Debug.Log("Apply Body dimensions to " + actor.name);
                I.ApplySuccessToSuitButton.StartProcess();
                actor.ApplyBodyDimensions(body, (bodyBack) => {
                    setBody(actor, body);
                    loader.SetActive(false);

                    ApplySuccessToSuitButton.FinishedProcess();
                },
                    () =>
                    {
                        loader.SetActive(false);
                        ApplySuccessToSuitButton.ResetProcess();

                        Debug.LogError("Failed to apply body dimensions");


                    });


            }
            else
            {
                actor.SetBody(body);
                // Stores a clone, so later buffer edits do not alter the metadata.
                RawPlayback.currentMetaFile.SetBodyModelForSuit(actor.HubID, bufferProfile.Clone());
                StoreWarehouse.Get<StoreRecMetaFile>().Save(RawPlayback.currentRecording.MetafilePath, RawPlayback.currentMetaFile);
            }

        }

        public static void ApplyBodyDimensions(SmartsuitStudioActor actor, BodyModel profile)
        {
            Body body = profile.body;
            if (actor.isLive)
            {

                actor.ApplyBodyDimensions(body, (bodyBack) => {
                    I.setBody(actor, body);

                },
                    () =>
                    {

                        Debug.LogError("Failed to apply body dimensions");

                    });

            }
            else
            {
                actor.SetBody(body);
                RawPlayback.currentMetaFile.SetBodyModelForSuit(actor.HubID, profile.Clone());
                StoreWarehouse.Get<StoreRecMetaFile>().Save(RawPlayback.currentRecording.MetafilePath, RawPlayback.currentMetaFile);
            }
        }



        public void CopyDimensionsFromSuit()
        {
            // float.Parse throws on text that is not a number, and only four dimensions are
            // copied.
            bufferProfile.TotalHeight = float.Parse(suitInput._totalHeight.text);
            bufferProfile.ShoulderHeight = float.Parse(suitInput._shoulderHeight.text);
            bufferProfile.HipHeight = float.Parse(suitInput._hipHeight.text);
            bufferProfile.HipWidth = float.Parse(suitInput._hipWidth.text);

        }

        /// <summary>
        /// Delays a dimension request by waitTime seconds.
        /// </summary>
        IEnumerator GetBodyDimensionsEnum(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            GetBodyDimensions();


        }

        /// <summary>
        /// Shows the loader until the actor reports success or failure. The returned body is only
        /// logged.
        /// </summary>
        public void GetBodyDimensions()
        {
            loader.SetActive(true);

            actor.GetBodyDimensions((body) =>
            {

                Debug.Log("Body setted successfully.");
                loader.SetActive(false);
            },
            () =>
            {
                Debug.LogWarning("Something went wrong...");
                loader.SetActive(false);
            });
        }

        public ProfileSelect profileSelectorView;
        public GameObject profilePrefab;



        /// <summary>
        /// Called by BodyInputField after each edit. It parses the field text in the current units
        /// into the buffer, lets AutoSize adjust the model, then refreshes the fields and buttons.
        /// </summary>
        public void setLengthof(BodyModel.Dimension dimension)
        {
            bufferProfile.setDimension(dimension, Units.Parse(localInput.field(dimension).input.text, units));
            bufferProfile.AutoSize();
            UpdateValues();
            UpdateButtons();

        }

        public void UpdateValues()
        {
            StartCoroutine(SetValues(localInput, bufferProfile));
        }

        public void SelectHeightField()
        {
            Debug.Log("try to select height field");

            GetComponent<PanelNavigator>().nextSelectable();
        }

        /// <summary>
        /// Save needs a changed buffer with positive height, a name, and no other profile of that
        /// name. Save As needs the same, except that only the buffer is excluded from the name
        /// check. Apply needs an actor. The height outline marks a named buffer whose height is
        /// negative, such as the -1 from BodyInputField.resetValue.
        /// </summary>
        void UpdateButtons()
        {
            var change = BufferedChanged && bufferProfile.TotalHeight > 0 && bufferProfile.name != string.Empty;

            heightErrorOutline.enabled = bufferProfile.name != string.Empty && bufferProfile.TotalHeight < 0;

            Debug.Log("Updang buttons " + change);
            SaveSuccesButton.SetAvaliable(change && ValidateNameExistance(bufferProfile.name, false));
            SaveAsButton.interactable = change && profilesStore.profiles.OtherProfileWithSameName(bufferProfile.name, bufferProfile) == null;
            ApplySuccessToSuitButton.SetAvaliable(actor != null ? true : false);

        }
    }
}
