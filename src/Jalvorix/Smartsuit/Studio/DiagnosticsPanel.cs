/*
 * Drives one actor's row in the studio actor list. Init binds the actor before Unity's Start runs.
 * Start wires up the sensor icons, persona buttons and materials, and subscribes to suit frames.
 * Each Update then refreshes labels, tooltips, button states and the panel's eased height.
 * Incoming frames are filtered by hub name and playback state into lastFrame, which UpdateThings
 * reads to color each sensor icon and to drive a direction-and-fill indicator of flagged sensors.
 * LateUpdate positions a detached world-space highlighter near the actor's head, shown while the
 * pointer is over the panel. Panels of live actors sit in a static list so they can be looked up
 * by actor.
 */
using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Networking;
using JalvorixEditor;
using Jalvorix.Smartsuit.Studio.Research;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Jalvorix.Smartsuit.Extra;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// LayoutElement is required because Start fetches it and Update eases its minHeight between
    /// the collapsed and open sizes.
    /// </summary>
    [RequireComponent(typeof(LayoutElement))]
    public class DiagnosticsPanel : StudioBehavior, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Selects which of the two icon groups is shown. TestBodyModelSensors recomputes it from
        /// each frame's first sensor address, and setBodyModelSensors applies it.
        /// </summary>
        public bool bodymodelmode = true;
        
        public BoolReference isRecording;
        
        /// <summary>
        /// Shared by all panels. Start adds a panel only when its actor is live, and OnDestroy
        /// removes it under the same check, so GetLivePanel only finds live actors.
        /// </summary>
        public static List<DiagnosticsPanel> livePanels = new List<DiagnosticsPanel>();

        public Image upgradeBtn;
        public Tooltip upgradeTooltip;
        public Tooltip buttTip;

        public Text initializingIndicator;

        public SensorIcon[] sensorIcons;
        public GameObject[] bodymodelModeIcons;
        public GameObject[] basicModeIcons;
        
        /// <summary>
        /// Filled in Start from each icon's parsed address. Two icons with the same hex value make
        /// Dictionary.Add throw there.
        /// </summary>
        Dictionary<int, SensorIcon> addrToIcon = new Dictionary<int, SensorIcon>();

        public Material AvgMaterial;

        public Image tposeToggleIcon;
        public Sprite tposeToggleOn;
        public Sprite tposeToggleOff;
        
        bool showsensors;
        bool sensorbodymode;
        public Image sensorsToggleIcon;
        public Sprite sensorsToggleOn;
        public Sprite sensorsToggleOff;
        public Image sensorsModeIcon;
        public Sprite sensorsModeBody;
        public Sprite sensorsModeScreen;


        public spinnerhelper expandIndicator;
        /// <summary>
        /// Target minHeight while expanded. The collapsed height is the fixed 32 used in Update.
        /// </summary>
        public float openHeight = 278;
        bool tposeOn = true;
        public bool minimized = true;
        
        LayoutElement layout;
        public GameObject recIndicator, doingRecordingIndicator;
        private SmartsuitStudioActor actor;
        public Text fpsTxt, vFpsTxt;

        public Image sensorAverage;
        /// <summary>
        /// Smoothed angle in degrees. _avgmagamount below is the smoothed flagged fraction. Both
        /// persist across frames so the indicator eases rather than jumps.
        /// </summary>
        private float _avgmagdirection;
        private float _avgmagamount;
        /// <summary>
        /// Read from the material's _Feather in Start and reused as a negative fill when no sensor
        /// is flagged.
        /// </summary>
        private float _avgfeather;

        public Image SensorMagRadar;

        public Image avatarColor;

        public Text nameTxt;
        public Text profileTxt;

        public Button[] liveButtons;

        public GameObject highlighter;
        public NameLabelBubble nameBubble;

        public Renderer highlightRenderer;
        /// <summary>
        /// Created in Start so the highlight color can be set on this renderer without editing its
        /// shared material.
        /// </summary>
        MaterialPropertyBlock highlightblock;
        public Transform actorsHead;
        
        public PersonaButton[] personaBtns;
        /// <summary>
        /// Lets Update hide every persona button except the active one while the panel is
        /// minimized.
        /// </summary>
        private Dictionary<Persona, GameObject> btnByPersona = new Dictionary<Persona, GameObject>();
        
        public Image visibilityBtn;
        public Sprite visibilityOn;
        public Sprite visibilityOff;
        public Sprite visibilityKill;
        
        public PersonalityButton personalityBtnPrefab;
        public Transform personalityParent;
        
        
        /// <summary>
        /// Overwritten by every incoming frame from any suit, so it only reports whether the most
        /// recent frame belonged to this actor.
        /// </summary>
        bool showframe;
        Frame lastFrame;

        public Color SensorColorOff = Colors.LightGrey, SensorColorNoTrust = Colors.Yellow, SensorColorMagnetic = Colors.Red, SensorColorActive = Colors.Green;
        public Color upgradeBtnColorOn = Colors.Orange, upgradeBtnColorOff = Colors.LightGrey;

        public Text predictionText;

        ActorPersonalities actorPersonalities;
        public ToggleButton broadcastToggle;
        public GameObject restartButton;
        public GameObject calibrationButton;

        public Selectable cameraFocus;
        private Tooltip ipTip;


        /// <summary>
        /// Linear scan of the live panels. Returns the first one bound to the given actor, or null
        /// when there is none.
        /// </summary>
        public static DiagnosticsPanel GetLivePanel(SmartsuitStudioActor actor)
        {
            foreach (var diagnosticsPanel in livePanels)
            {
                if (diagnosticsPanel.actor == actor)
                {
                    return diagnosticsPanel;
                }
            }

            return null;
        }

        public SmartsuitStudioActor getActor()
        {
            return actor;
        }

        /// <summary>
        /// Must run before Start, because Start deactivates the panel when no actor has been set.
        /// </summary>
        public void Init(SmartsuitStudioActor actor)
        {
            this.actor = actor;
            actorPersonalities = actor.GetComponent<ActorPersonalities>();
        }

        private void Start()
        {
            base.Start();
            if (!actor)
            {
                gameObject.SetActive(false);
                return;
            }

            highlighter.SetActive(false);

            layout = GetComponent<LayoutElement>();

            foreach (var sensorIcon in sensorIcons)
            {
                // Icon hex strings are parsed as hexadecimal, e.g. "1F" becomes 31, so they match
                // the numeric addresses in frames. A non-hex string throws FormatException here.
                sensorIcon.sensorAddr = int.Parse(sensorIcon.hex, System.Globalization.NumberStyles.HexNumber);
            }

            // Subscription lasts for the panel's lifetime. OnDestroy unsubscribes only when an
            // actor is set, which mirrors the early return above.
            SmartsuitReceiver.I.OnSuitFrame += SuitReceiver_OnSuitFrame;
            
            foreach (var sensorIcon in sensorIcons)
            {
                addrToIcon.Add(sensorIcon.sensorAddr, sensorIcon);
            }
            
            // Applies the inspector's initial mode before any frame arrives.
            setBodyModelSensors();

            recIndicator.SetActive(actor.isPlayback);
            doingRecordingIndicator.SetActive(false);

            nameTxt.text = actor.HubID;
            ipTip = nameTxt.GetComponent<Tooltip>();

            // Copies the material so the SetColor and SetFloat calls in UpdateThings don't change
            // the shared asset. The sensorAverage material copy further down follows the same
            // idea.
            AvgMaterial = new Material(AvgMaterial);

             // The head bone anchors the highlighter in LateUpdate. GetBoneTransform expects a
             // humanoid Animator on the actor.
             actorsHead = actor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head);

            // Detached from the UI so LateUpdate can place it in world space. Because neither it
            // nor the instantiated bubble follows this panel any longer, OnDestroy destroys both
            // explicitly.
            highlighter.transform.SetParent(null);
            nameBubble = Instantiate(nameBubble);

            // Buttons are only spawned when a parent is assigned, one per personality. A repeated
            // persona would make btnByPersona.Add throw.
            if (personalityParent)
            {
                foreach (var personality in actorPersonalities.personalities)
                {
                    var btn = Instantiate(personalityBtnPrefab);
                    btn.Init(actor, personality);
                    btn.transform.SetParent(personalityParent);
                    btnByPersona.Add(personality.persona, btn.gameObject);
                }
            }

            if (actor.isLive)
            {
                livePanels.Add(this);
            }

            var newmat = new Material(sensorAverage.material);
            sensorAverage.material = newmat;
            sensorAverage.material.SetColor("_Color", Colors.Green);
            sensorAverage.material.SetColor("_Color2", Colors.Red);
            _avgfeather = sensorAverage.material.GetFloat("_Feather");

            highlightblock = new MaterialPropertyBlock();

            // Playback actors get no broadcast, restart or calibration controls.
            if (actor.isPlayback)
            {
                broadcastToggle.gameObject.SetActive(false);
                restartButton.SetActive(false);
                calibrationButton.SetActive(false);
            }
        }
        
        public void ToggleMax()
        {
            // Holding either Control key turns the expand click into a camera focus on the actor
            // and leaves the panel's size state unchanged.
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                FocusActor();
                return;
            }
            
            if (minimized)
            {
                Maximize();
            }
            else
            {
                Minimize();
            }
            expandIndicator.Set(!minimized);
        }

        public void Maximize()
        {
            minimized = false;
            expandIndicator.Set(!minimized);
        }

        public void Minimize()
        {
            minimized = true;
            expandIndicator.Set(!minimized);
        }

        public void OpenGeoInfo()
        {
        }



        public void GetGeoInfo()
        {
            var a = actor;
            // Asynchronous request: the first callback receives the info and the second runs on
            // failure. Both only write to the error log.
            a.GetGeoInfo(info =>
            {
                Debug.LogError($"Got: {info.latitude}, {info.longitude}, {info.earthMagFieldX}, {info.earthMagFieldZ}, {info.gravity}");
            }, () =>
            {
                Debug.LogError($"FAiled to get geo info");
            });
        }

        /// <summary>
        /// Shows the highlighter and bubble on hover. While the highlighter is active, Update keeps
        /// their color and actor current.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            highlighter.SetActive(true);
            SetHighLighterColor();
            nameBubble.SetActor(actor);
        }

        void SetHighLighterColor()
        {
            highlightblock.SetColor("_Color", actor.dimensions.ProfileColor);
            highlightRenderer.SetPropertyBlock(highlightblock);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            highlighter.SetActive(false);
            nameBubble.SetActive(false);
        }

        void OnDestroy()
        {
            base.OnDestroy();
            if (actor)
            {
                // Unsubscribes only when an actor is set, since Start only subscribed in that
                // case.
                SmartsuitReceiver.I.OnSuitFrame -= SuitReceiver_OnSuitFrame;
                if (actor.isLive)
                {
                    livePanels.Remove(this);
                }
            }

            if (nameBubble)
            {
                Destroy(nameBubble.gameObject);
            }

            if (highlighter)
            {
                Destroy(highlighter);
            }
        }

        /// <summary>
        /// Called for every suit's frame. A frame counts as this actor's only when both hub name
        /// and playback flag match, so a live actor and a playback actor with the same HubID each
        /// keep their own frames.
        /// </summary>
        void SuitReceiver_OnSuitFrame(ref Frame hub)
        {
            showframe = actor.HubID == hub.name && actor.isPlayback == hub.state.isPlayback;
            if (showframe)
            {
                // lastFrame keeps the last matching frame even after showframe turns false, so
                // UpdateThings can still draw it while TTL is positive.
                lastFrame = hub;
            }
        }

        void TestBodyModelSensors()
        {
            // Default used when the frame has no sensors, so an empty frame selects body-model
            // mode.
            var lastaddr = 160;

            if (lastFrame.sensors.Length > 0)
            {
                lastaddr = lastFrame.sensors[0].addr;
            }
            // A first address of 160 or more selects the body-model icons; 150, for example,
            // selects the basic icons. The groups are only re-applied when the mode actually
            // changes.
            var v2mode = lastaddr >= 160;
            if (this.bodymodelmode != v2mode)
            {
                this.bodymodelmode = v2mode;
                setBodyModelSensors();
            }
        }

        void setBodyModelSensors()
        {
            // The two groups are always set opposite to each other: one shown, one hidden.
            setGroup(ref basicModeIcons, !bodymodelmode);
            setGroup(ref bodymodelModeIcons, bodymodelmode);
        }

        void setGroup(ref GameObject[] gos, bool set)
        {
            foreach (var item in gos)
            {
                item.SetActive(set);
            }
        }

        void UpdateThings()
        {
            // Runs when this actor's frame was the latest received or TTL is still positive;
            // otherwise only the recording indicator at the end is updated.
            if (showframe || actor.TTL > 0)
            {
                // No frame has been stored yet.
                if (lastFrame.sensors == null)
                {
                    return;
                }

                var averagePos = Vector3.zero;
                var magPos = Vector3.zero;


                var howMany = 0;
                var howManyMags = 0;

                TestBodyModelSensors();
                // Every icon starts grey each frame. Icons whose address is absent from the frame
                // stay grey.
                foreach (var sensorIcon in sensorIcons)
                {
                   sensorIcon.icon.color = SensorColorOff;
                }

                var averageCol = Vector3.zero;
                int i = 0;
                foreach (var sensor in lastFrame.sensors)
                {
                    SensorIcon icon;
                    // Sensors with no matching icon are skipped and counted nowhere.
                    if (addrToIcon.TryGetValue(sensor.addr, out icon))
                    {
                        var tip = icon.Tip;
                        tip.tip = $"Sensor: {sensor.HEX}\nSupports local settings:\t{actor.SuitIds.WiFiAPI.SupportsLocalSettings}\nTrust local settings:\t{sensor.Local_settings_trust}\nHas iron:\t{sensor.MagneticInterference}";

                        // The first matching rule wins. Negative TTL gives grey. A live suit that
                        // supports local settings without selected geo info gives yellow.
                        // Untrusted local settings or magnetic interference give red. Anything
                        // else gives green. Yellow and red both count as flagged.
                        if (actor.TTL < 0 )
                        {
                            icon.icon.color = SensorColorOff;
                        }
                        else if(actor.SuitIds.WiFiAPI.SupportsLocalSettings && actor.isLive && !DataSourceManager.I.IsGeoInfoSelected(actor.geoInfo))
                        {
                            icon.icon.color = SensorColorNoTrust;    
                            magPos += icon.icon.transform.position;
                            howManyMags++;
                        }
                        else if (!sensor.Local_settings_trust && actor.SuitIds.WiFiAPI.SupportsLocalSettings)
                        {
                            icon.icon.color = SensorColorMagnetic;
                            magPos += icon.icon.transform.position;
                            howManyMags++;
                        }
                        else if (sensor.MagneticInterference)
                        {
                            icon.icon.color = SensorColorMagnetic;
                            magPos += icon.icon.transform.position;
                            howManyMags++;
                        }
                        else
                        {
                            icon.icon.color = SensorColorActive;
                        }

                        // Every matched sensor adds to the centroid and the color sums, flagged or
                        // not.
                        averagePos += icon.icon.transform.position;
                        howMany++;
                        averageCol.x += icon.icon.color.r;
                        averageCol.y += icon.icon.color.g;
                        averageCol.z += icon.icon.color.b;
                        i++;
                    }
                }
                // When no frame sensor matches a known icon, howMany is 0 and the divisions give
                // NaN or infinite vectors; magPos is only averaged when a sensor is flagged.
                averagePos /= howMany;
                if (howManyMags > 0)
                {
                    magPos /= howManyMags;
                }


                // Becomes the offset from the centroid of all matched icons to the centroid of the
                // flagged ones. With none flagged it is just the negated centroid.
                magPos -= averagePos;
                
                // Fraction of matched sensors that are flagged, e.g. 3 of 12 gives 0.25.
                float fill = 1f / howMany * howManyMags;

                if (actor.TTL > 0)
                {
                    // Unsigned angle of 0 to 180 degrees from screen right, signed by the downward
                    // component. An offset straight down gives +90 and straight up gives -90.
                    // Mathf.Sign returns 1 for 0, so horizontal offsets stay positive.
                    float pointAngle = Vector3.Angle(magPos, Vector3.right);
                    float sign = Mathf.Sign(Vector3.Dot(magPos, Vector3.down));
                    float finalAngle = pointAngle * sign;


                    if (fill == 0f)
                    {
                        fill = -_avgfeather;
                    }
                    // LerpAngle wraps across ±180. At 60 fps the direction covers 5% of the gap
                    // per frame and the amount about 1.7%.
                    _avgmagdirection = Mathf.LerpAngle(_avgmagdirection, finalAngle, Time.deltaTime * 3f);
                    _avgmagamount = Mathf.Lerp(_avgmagamount, fill, Time.deltaTime);

                    // The material is reassigned each frame because the else branch clears it.
                    sensorAverage.material = AvgMaterial;
                    sensorAverage.color = Color.white;
                    sensorAverage.material.SetColor("_Color", SensorColorActive);
                    sensorAverage.material.SetColor("_Color2", SensorColorMagnetic);
                    // The shader receives the angle as a fraction of a turn, e.g. 90 degrees
                    // becomes 0.25.
                    sensorAverage.material.SetFloat("_Direction", _avgmagdirection / 360);
                    sensorAverage.material.SetFloat("_Fill", _avgmagamount);
                    
                }
                else
                {
                    // With TTL zero or below, a plain grey image replaces the indicator.
                    sensorAverage.material = null;
                    sensorAverage.color = SensorColorOff;
                }
            }
            
            // Updated even when the sensor section was skipped.
            doingRecordingIndicator.SetActive(actor.isLive && isRecording.Value);
        }

        void Update()
        {
            if (ipTip)
            {
                // Refreshed every frame so the name tooltip follows the actor's current IP.
                ipTip.tip = actor.IpAddress();
            }

            if (tposeToggleIcon)
            {
                tposeToggleIcon.sprite = !tposeOn ? tposeToggleOff : tposeToggleOn;
            }
            
            if (sensorsToggleIcon)
            {
                sensorsToggleIcon.sprite = !showsensors ? sensorsToggleOff : sensorsToggleOn;
            }
            if (sensorsModeIcon)
            {
                sensorsModeIcon.sprite = sensorbodymode ? sensorsModeScreen : sensorsModeBody;
            }

            fpsTxt.text = actor.FPS.ToString("0");
            vFpsTxt.text = actor.FPS.ToString("0");


            
            foreach (var kvp in btnByPersona)
            {
                if (kvp.Value)
                {
                    // When expanded, every persona button shows; when minimized, only the active
                    // persona's button does.
                    kvp.Value.SetActive(!minimized || kvp.Key == actorPersonalities.activePersonality.persona);
                }
            }
            
            // Playback actors show their stored profile when it has a name. Live actors show it
            // only once a profile exists and body-model initialization succeeded. Otherwise a grey
            // generic label is shown.
            if ((actor.isPlayback && !string.IsNullOrEmpty(actor.dimensions.ProfileName)) ||
                 (actor.HasProfile  && actor.initializationState.initializedBodyModelSuccess))
            {
                avatarColor.color = actor.dimensions.ProfileColor;
                profileTxt.text = actor.dimensions.ProfileName;
            }
            else
            {
                avatarColor.color = Colors.LightGrey;
                profileTxt.text = $"Smartsuit Pro";
            }

            if (highlighter.activeInHierarchy)
            {
                SetHighLighterColor();
                nameBubble.SetActor(actor);
            }

            // The kill sprite marks a live actor with no frame rate. The button is disabled while
            // a live actor records, matching the early return in ToggleActorVisibility.
            visibilityBtn.sprite = actor.FPS <= 0 && actor.isLive ? visibilityKill : actor.actorDisplay ? visibilityOn : visibilityOff;
            visibilityBtn.GetComponent<Button>().interactable = !actor.isLive || !isRecording.Value;


            UpdateThings();

            var h = layout.minHeight;

            // Exponential ease toward 32 or openHeight. At 60 fps the factor is about 0.33, so
            // expanding from 32 toward 278 reaches about 114 on the first frame.
            h = Mathf.Lerp(h, minimized ? 32 : openHeight, Time.deltaTime * 20);

            layout.minHeight = h;

            if (predictionText)
            {
                predictionText.text = " random pose ";
            }
            var temp = broadcastToggle;
            // Mapped to 0 when the actor broadcasts and 1 otherwise.
            temp.SilentState = actor.IsBroadcast ? 0 : 1;

            cameraFocus.interactable = hasFocus();

            // Visible only for live actors at steps 1 to 3, with one dot per step. Other steps
            // leave the last text in place.
            initializingIndicator.gameObject.SetActive(actor.isLive && actor.initializationState.Step < 4 && actor.initializationState.Step > 0 );
            switch (actor.initializationState.Step)
            {
                case 1:
                    initializingIndicator.text = ".  ";
                    break;
                case 2:
                    initializingIndicator.text = ".. ";
                    break;
                case 3:
                    initializingIndicator.text = "...";
                    break;
            }

            upgradeBtn.gameObject.SetActive(actor.isLive);
            // Any mismatch between the reported and bundled firmware highlights the button, not
            // only an older version, and only after hub initialization succeeded.
            if (actor.isLive && actor.initializationState.initializedHubSuccess &&  actor.FirmwareVersionUint != SmartsuitStudioVersion.firmwareVesion)
            {
                upgradeBtn.color = upgradeBtnColorOn;
                upgradeTooltip.tip = $"A new firmware is available for this suit.\nFirmware:{SmartsuitStudioVersion.firmwareVesion.ToVersion()}";
                buttTip.tip = $"A new firmware is available for this Smartsuit.\n";
                buttTip.tip += $"\nFirmware version:{actor.FirmwareVersion}";
                buttTip.tip += $"\nBootloader version:{actor.BootloaderVersion}";
            }
            else if (actor.isPlayback)
            {
                upgradeBtn.color = upgradeBtnColorOff;
                upgradeTooltip.tip = $"Firmware version:{actor.FirmwareVersion}";
                buttTip.tip = $"Firmware version:{actor.FirmwareVersion}";
                buttTip.tip += $"\nBootloader version:{actor.BootloaderVersion}";
            }
            else
            {
                upgradeBtn.color = upgradeBtnColorOff;
                upgradeTooltip.tip = "Suit already has the latest firmware.";
                buttTip.tip = "Smartsuit firmware is up to date.\n";
            }

            // Location details are appended after whichever tooltip text was built above, except
            // for playback actors.
            if (!actor.isPlayback)
            {
                buttTip.tip += $"\nLocation information" +
                                $"\n - Latitude:\t\t\t{actor.geoInfo.latitude}" +
                                $"\n - Longitude:\t\t{actor.geoInfo.longitude}" +
                                $"\n - MagneticField:\t{actor.geoInfo.earthMagFieldX}, {actor.geoInfo.earthMagFieldZ}" +
                                $"\n - Gravity:\t\t\t\t{actor.geoInfo.gravity}";
            }
        }

        /// <summary>
        /// Runs after Update, so the head bone's position for this frame is used.
        /// </summary>
        void LateUpdate()
        {
            if (Camera.main)
            {
                // Aim point half a unit above the head.
                var target = actorsHead.position + Vector3.up * .5f;
                var forward = Camera.main.transform.forward;
                var cam = Camera.main.transform.position;
                Vector3 screen = Camera.main.WorldToScreenPoint(target);
                var targetDir = target - cam;

                float yaw = 40;
                // Left margin is 64 pixels, plus 220 while the explorer panel is showing.
                float minX = 64 + (ExplorerPanel.I.Showing ? 220 : 0);
                float minY = 0;
                // The bottom margin sits above whichever panel is in use: the advanced playback
                // panel plus 40, or the recorder panel plus 76. minY2 then adds another 64, and
                // maxY keeps 100 pixels clear at the top.
                if (AdvancedPlaybackControlPanel.I.gameObject.activeSelf)
                {
                    minY += AdvancedPlaybackControlPanel.I.transform.position.y + yaw;
                }
                else
                {
                    minY = RecorderPanel.I.transform.position.y + 76;
                }
                
                if (minY < 0)
                {
                    minY = 0;
                }
                float minY2 = minY + 64;
                float maxY = Screen.height - 100;
                var minX2 = minX;
                var maxX = Screen.width - 64;
                float dot = Vector3.Dot(targetDir, forward);
                // A negative dot means the head is behind the camera, so the projected point is
                // mirrored through the screen centre before clamping.
                if (dot < 0)
                {
                    screen.x = Screen.width - screen.x;
                    screen.y = Screen.height - screen.y;
                }

                // Clamps into the allowed rectangle. On a 1920-pixel-wide screen with the explorer
                // hidden, x stays within 64 to 1856.
                screen.x = Mathf.Max(minX2, Mathf.Min(screen.x, maxX));
                screen.y = Mathf.Max(minY2, Mathf.Min(screen.y, maxY));
                
                var scbubble = Camera.main.WorldToScreenPoint(nameBubble.transform.position);
                
                // A depth of at least 3 makes ScreenToWorldPoint place the marker at least 3 units
                // in front of the camera.
                screen.z = Mathf.Max(screen.z, 3);
                scbubble.z = Mathf.Max(scbubble.z, 3);
                
                // Scale is 0 within 50 screen units of the bubble and 1 beyond 150, e.g. 100 gives
                // 0.5. The distance also includes the depth difference.
                highlighter.transform.localScale = Vector3.one * Mathf.InverseLerp(50, 150, Vector3.Distance(scbubble, screen));

                target = Camera.main.ScreenToWorldPoint(screen);
                Vector3 normal = actorsHead.position - target;
                highlighter.transform.position = target;

                // Makes the head direction perpendicular to the camera's view, so the marker is
                // oriented within the view plane before the final -90 degree tilt about X.
                Vector3.OrthoNormalize(ref forward, ref normal);

                highlighter.transform.rotation = Quaternion.LookRotation(normal, forward)  * Quaternion.Euler(-90, 0, 0);
            }
        }

        public void OpenUpgradePanel()
        {
            FirmwareUpdateModal.I.ShowPanel();
        }
        
        public void OpenBodyDimensionsPanel()
        {
            BodyDimensionsPanel.I.ShowPanel(actor, 2);
        }

        public void TPose()
        {
        }

        public void CenterMonkey()
        {
            CameraNavigation.I.ResetToInitial();
            if (CameraNavigation.I.autoFollow)
            {
                CameraNavigation.I.ToggleFollow();
            }
        }

        public void ToggleSensorStatus()
        {
            var sd = actor.GetComponent<SensorDiagnostics>();
            // Other actors' SensorDiagnostics are disabled first, so at most one stays enabled
            // after the toggle.
            foreach (var item in GameObject.FindObjectsOfType<SensorDiagnostics>())
            {
                if (item != sd)
                {
                    item.enabled = false;
                }
            }

            sd.enabled = !sd.enabled;
        }
        
        public void ToggleRawDiag()
        {
            var sd = actor.GetComponent<SmartsuitDiagnostics>();
            // Same single-owner rule as ToggleSensorStatus, applied to the raw diagnostics
            // component.
            foreach (var item in GameObject.FindObjectsOfType<SmartsuitDiagnostics>())
            {
                if (item != sd)
                {
                    item.enabled = false;
                }
            }

            sd.enabled = !sd.enabled;
        }

        public void ToggleBodyModel()
        {
            // Expects the actor to carry SensorPositions, as do the bone and arrow toggles below.
            var t = actor.GetComponent<SensorPositions>();
            t.enabled = !t.enabled;
        }

        public void ToggleBodyModeBones()
        {
            var t = actor.GetComponent<SensorPositions>();
            t.showbone = !t.showbone;
        }

        public void ToggleLockingBalls()
        {
            var t = actor.GetComponent<FootLockingShow>();
            t.enabled = !t.enabled;
        }

        public void ToggleBodyModelArrows()
        {
            var t = actor.GetComponent<SensorPositions>();
            t.showArrow = !t.showArrow;
        }

        public void ShowDeepLearning()
        {
            if (MachineLearningPanel.I != null)
            {
                if (MachineLearningPanel.I.gameObject.activeSelf)
                {
                    MachineLearningPanel.I.HidePanel();
                }
                else
                {
                    MachineLearningPanel.I.ShowPanel(actor);
                }

            }
        }

        public void KillActor()
        {
            // Only non-playback actors whose TTL has gone negative are removed.
            if (!actor.isPlayback && actor.TTL < 0)
            {
                ActorsManager.I.KillDeadLive(actor);
            }
        }

        public void Focus()
        {
            CameraNavigation.I.Focus(actor.CenterOfGravity());
        }

        public void FocusActor()
        {
            CameraNavigation.I.Focus(actor);
        }

        public bool hasFocus()
        {
            // Also false when no CameraNavigation instance exists.
            return CameraNavigation.I && CameraNavigation.I.focusedActor == actor;
        }

        public void ToggleActorVisibility()
        {
            // Refused while a live actor is recording, matching the disabled button in Update.
            if (actor.isLive && isRecording.Value)
            {
                return;
            }
            
            // Actors with frames, or playback actors, toggle their display. Otherwise removal is
            // attempted, and KillActor further limits it to negative TTL.
            if (actor.FPS > 0 || actor.isPlayback)
            {
  
                var vis = !actor.actorDisplay;
                actor.actorDisplay = vis;
                var btn = visibilityBtn.GetComponent<Button>();
                var colors = btn.colors;
                colors.disabledColor = !vis ? Color.gray : Color.gray;
                btn.colors = colors;
            }
            else
            {
                KillActor();
            }
        }

        public void SetCharacterPersonality(int persona)
        {
            // The integer is cast straight to Persona without a range check.
            actorPersonalities.SetPersonality((Persona)persona);
        }
        
        public void ClearCalibration()
        {
            actor.ClearAPose();
        }

        public void ShowSensors()
        {
            showsensors = !showsensors;
        }

        public void ShowSensorModeBody()
        {
            sensorbodymode = !sensorbodymode;
        }

        public void ToggleInspectSensors()
        {
            var comp = actor.GetComponent<inspectSensorsLinked>();
            comp.enabled = !comp.enabled;
        }
        
        public void ShowProfileSelector()
        {
            // Acts as a toggle: hides the selector when it is already open for this actor,
            // otherwise registers this panel's hook and opens it for this actor.
            if (PanelProfileSelector.I.gameObject.activeSelf && PanelProfileSelector.I.actor == actor)
            {
                PanelProfileSelector.I.HidePanel();
                Debug.Log(actor.name);
            }
            else
            {
                PanelProfileSelector.I.setHook(hook);
                PanelProfileSelector.I.ShowPanel(actor);
            }
        }

        [Obsolete("Calibrate heading was a test feature that is not used anymore. Should be removed.")]
        public void CalibrateHeading()
        {
        }

        public void RequestRaw()
        {
            actor.RequestRawData();
        }

        public void RequestFused()
        {
            actor.RequestFusedData();
        }

        public PanelRegionManager.PanelHook hook;

        public void ToggleBroadcast(int index)
        {
            // Switches to the opposite of the current mode, decided by IsUnicast.
            if (actor.IsUnicast)
            {
                actor.Broadcast();
            }
            else
            {
                actor.Unicast();
            }
        }

        public void Broadcast()
        {
            actor.Broadcast();
        }

        public void SendToMe()
        {
            actor.Unicast();
        }

        public void RestartSuit()
        {
            actor.Restart();
        }
    }

    [Serializable]
    public class SensorIcon
    {
        public string hex, sensor;
        public Image icon;

        public int sensorAddr;
        Tooltip _tip;

        public Tooltip Tip
        {
            // Fetched lazily on first access and cached. Unity's null check on _tip fetches it
            // again if the component was destroyed.
            get
            {
                if (!_tip)
                {
                    _tip = icon.GetComponent<Tooltip>();
                }

                return _tip;
            }
        }
    }


    [Serializable]
    public class PersonaButton
    {
        public Persona persona;
        public GameObject btn;
    }
}
