/*
 * UI behaviours for the studio's recording timeline and playback panel. RegionPanel places one
 * recording region inside its parent strip, mapping the region's times through the stored zoom
 * window to pixels every frame. Its two RegionPanelHandle children only record drag state and
 * pointer position. RegionPanel.Update reads them, turns the position into a clamped time and
 * writes it into the region live. Once no handle is being dragged, it records one undoable command
 * and saves the meta file. The remaining classes poll shared playback state to show a time
 * tooltip, colour the unroll button, slide the recorder panel, widen the region action bar, clear
 * the selected region and turn advanced playback off at start.
 */
using Jalvorix.Studio;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class TipTimeline : MonoBehaviour
    {
        public Tooltip tooltip;

        void Update()
        {
            // Runs every frame rather than only on pointer events, so the tip follows the mouse
            // continuously.
            Move(null);
        }

        public void Move(BaseEventData data)
        {
            if (!RawPlayback.hasData)
            {
                tooltip.tip = "no recording loaded";
                return;
            }

            Vector2 pos;
            RectTransform trans = GetComponent<RectTransform>();
            Vector3 mouse = Input.mousePosition;
            // A null camera means screen-space overlay coordinates; pos comes out in the rect's
            // local space.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(trans, mouse, null, out pos);

            int x = (int)pos.x;
            int y = (int)pos.y;

            if (x < 0)
                x += ((int)trans.rect.width) / 2;
            if (y > 0)
                y += ((int)trans.rect.height) / 2;

            // The fraction of the rect width is clamped to 0..1 and then scaled by the recording's
            // duration. Example: 0.5 of a 12 second recording shows "6.00 s".
            float sliderpos = x / trans.rect.width;
            sliderpos = Mathf.Min(1, sliderpos);
            sliderpos = Mathf.Max(0, sliderpos);
            tooltip.tip = (sliderpos * RawPlayback.currentRecording.Duration).ToString("0.00") + " s";
        }
    }

    public class UnrollBtn : MonoBehaviour
    {
        public Image bgImg;

        void Start()
        {
        }

        void Update()
        {
            // Polls the shared flag every frame, so the colour also follows changes made
            // elsewhere.
            bgImg.color = CloneExportOptions.useUnroll ? Colors.Green : Colors.White;
        }

        public void ToggleClone()
        {
            CloneExportOptions.useUnroll = !CloneExportOptions.useUnroll;
        }
    }

	public class RecorderShowHide : StudioBehavior,IForceOpen
    {
        public float animSpeed = 0.3f;
        /// <summary>
        /// Adds 40 pixels of margin above the panel's own height before the mouse counts as having
        /// left.
        /// </summary>
        public float HideDistance
        {
            get
            {
                return _RectTransform.rect.height + 40;
            }
        }

        private RectTransform myTrans;

        /// <summary>
        /// Frame countdown set by ForceOpen and decremented in Update.
        /// </summary>
        private int forcedOpen;

        void Start()
        {
            base.Start();
            myTrans = GetComponent<RectTransform>();
        }

        public int showDistance;

        public BoolReference lockedOpen;

        protected override void OnPlaybackFileLoaded()
        {
            if (!lockedOpen.Value)
            {
                // A newly loaded recording locks the panel open, unless it is already locked.
                LockOpen(1);
            }
        }

        bool showingPanel;

        void Update()
        {
            // Decrements before the test, so ForceOpen's value of 2 keeps the panel forced open
            // for the next Update only.
            if (forcedOpen > 0)
                forcedOpen--;
            // Opens when no project panel is active and the panel is not already showing. It also
            // needs one of three things: the mouse within showDistance pixels of the screen bottom
            // with a recording loaded, the panel locked, or the panel forced. A hovered
            // notification postpones the opening.
            if (!ProjectView.I.ActivePanel && (((Input.mousePosition.y < showDistance && RawPlayback.hasData) || lockedOpen.Value || forcedOpen > 0) && !showingPanel))
            {
                if (NotificationManager.I.Hovering == false)
                    ShowPanel();
            }

            // Being locked open overrides hiding, even while a project panel is active.
            if ((ProjectView.I.ActivePanel || Input.mousePosition.y > HideDistance) && !lockedOpen.Value)
            {
                if (showingPanel)
                    HidePanel();
            }
        }

        public void ShowPanel()
        {
            // Tweens to y 0 over animSpeed seconds. showingPanel flips immediately, not when the
            // tween ends.
            iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", animSpeed));
            showingPanel = true;
        }

        public void HidePanel()
        {
            // Moves down by this panel's height plus the advanced playback controls' height, so
            // both leave view together.
            iTween.MoveTo(gameObject, iTween.Hash("y", -(myTrans.rect.height + Panel_AdvancedPlaybackControls.GetComponent<RectTransform>().rect.height), "time", animSpeed));
            showingPanel = false;
        }

        public void LockOpen(int state)
        {
            // Only state 1 locks. Any other value unlocks without hiding, leaving Update to hide
            // the panel once the mouse moves away.
            lockedOpen.Value = state == 1;

            if (lockedOpen.Value && !showingPanel)
            {
                ShowPanel();
            }
        }

        public void ForceOpen()
        {
            forcedOpen = 2;
        }
    }
}
public class RegionActionsContainer : MonoBehaviour
{
    public float minWidth;
    public RectTransform regionRect;
    private RectTransform myTrans;

    void Start()
    {
        myTrans = GetComponent<RectTransform>();
    }

    private void LateUpdate()
    {
        // Example: a region 80 wide with minWidth 120 gives 120. The height is left unchanged.
        float width = Mathf.Max(regionRect.rect.width, minWidth);
        myTrans.sizeDelta = new Vector2(width, myTrans.sizeDelta.y);
    }
}
namespace Jalvorix.Smartsuit.Studio
{
    public class RegionPanel : StudioBehavior, IPointerEnterHandler, IPointerExitHandler
    {
        private Jalvorix.Studio.RecRegion region;

        private RectTransform rectTrans;
        private RectTransform parentTrans;

        public Text startFrameTxt;
        public Text endFrameTxt;

        public RegionPanelHandle leftHandle;
        public RegionPanelHandle rightHandle;
        public List<GameObject> activeOnHover;
        public InputField nameField;

        public Image playImg;
        public Image bgImg;

        public RegionContainer container;

        private bool editing;

        public Sprite pauseIcon;
        public Sprite playIcon;

        public GameObject sameNameErrorPanel;
        public Text sameNameErrorMessage;
        public Outline sameNameErrorOutline;
        public Text startTime;
        public Text endTime;
        public Image progress;
        public CanvasGroup cgroup;

        bool continuePlaying;

        public bool UnderConstruction
        {
            get
            {
                // True while the container is creating a region and this panel's region is the
                // last one in the meta file's list.
                return (container.CreatingRegion && RawPlayback.currentMetaFile.regions[RawPlayback.currentMetaFile.regions.Count - 1] == region);
            }
        }

        /// <summary>
        /// Must run before Start, which deactivates the panel when no region was given.
        /// </summary>
        public void Init(Jalvorix.Studio.RecRegion region, RegionContainer container)
        {
            this.region = region;
            this.container = container;
        }

        void Start()
        {
            base.Start();
            if (region == null)
            {
                gameObject.SetActive(false);
                return;
            }
            sameNameErrorPanel.SetActive(false);
            sameNameErrorOutline.enabled = false;
            foreach (GameObject o in activeOnHover)
            {
                o.SetActive(false);
            }
            rectTrans = GetComponent<RectTransform>();
            parentTrans = rectTrans.parent.GetComponent<RectTransform>();
            nameField.text = region.name;
        }

        float previousLeft;
        float previousRight;

        void Update()
        {
            // Region times as fractions of the whole recording.
            float regionstart = region.StartTime * 1f / RawPlayback.currentRecording.Duration;
            float regionend = region.EndTime * 1f / RawPlayback.currentRecording.Duration;
            float zoomStart = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
            float zoomEnd = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);
            float zoomRatio = 1 / (zoomEnd - ZoomedStartTime);
            // Re-expresses the fractions within the zoom window. Example: a 10 s recording with a
            // region from 2 to 4 s gives 0.2 to 0.4. A zoom of 0 to 0.5 turns that into 0.4 to
            // 0.8, and a 500 pixel parent gives x 200 and width 200.
            float regionStart = (regionstart - zoomStart) / (zoomEnd - zoomStart);
            float regionEnd = (regionend - zoomStart) / (zoomEnd - zoomStart);

            float xr = regionStart * parentTrans.rect.width;
            float wr = (regionEnd - regionStart) * parentTrans.rect.width;

            rectTrans.offsetMin = new Vector2(xr, rectTrans.offsetMin.y);
            rectTrans.offsetMax = new Vector2(xr, rectTrans.offsetMax.y);
            rectTrans.sizeDelta = new Vector2(wr, rectTrans.sizeDelta.y);
            // Keeps the panel vertically on its parent's origin.
            rectTrans.localPosition = new Vector2(rectTrans.localPosition.x, 0);

            startFrameTxt.text = region.StartTime.ToString();
            endFrameTxt.text = (region.EndTime).ToString();

            bool left_right_edit = false;
            if (!editing)
            {
                // Captured only on the first drag frame, before the region changes. These are the
                // undo values for the command issued when the drag ends.
                if (leftHandle.dragging || rightHandle.dragging)
                {
                    previousLeft = region.StartTime;
                    previousRight = region.EndTime;
                }
            }


            if (leftHandle.dragging)
            {
                // Remembers that playback was running, so it resumes after release.
                continuePlaying = continuePlaying || RawPlayback.PlayingS;
                left_right_edit = true;
                editing = true;
                float time = GetNormalizedTime(leftHandle.position);
                float startzoom = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
                float endzoom = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);
                // Maps the handle's position in the visible strip back to a fraction of the whole
                // recording, then to seconds.
                time = startzoom + time * (endzoom - startzoom);
                time *= RawPlayback.currentRecording.Duration;
                float[] limits = RawPlayback.currentMetaFile.GetRegionLimits(region, RawPlayback.currentRecording, RecordingSlider.I.LimitBuffer);
                // The clamps apply in order and the last one wins: keep at least RegionLengthLimit
                // before the end, stay within the limits GetRegionLimits returns, and never pass
                // EndTime. Example: EndTime 5 and limit 0.5 turn a drag to 4.8 into 4.5.
                if (time > region.EndTime - RecordingSlider.I.RegionLengthLimit)
                    time = region.EndTime - RecordingSlider.I.RegionLengthLimit;
                if (time < limits[0])
                    time = limits[0];
                if (time > limits[1])
                    time = limits[1];
                if (time > region.EndTime) time = region.EndTime;
                region.StartTime = time;
                // Keeps the hover controls visible, then seeks playback so the frame under the
                // handle is shown.
                OnPointerEnter(null);
                RawPlayback.GoToS((time));
            }

            if (rightHandle.dragging)
            {
                continuePlaying = continuePlaying || RawPlayback.PlayingS;
                left_right_edit = true;
                editing = true;
                float time = GetNormalizedTime(rightHandle.position);
                float startzoom = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
                float endzoom = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);
                time = startzoom + time * (endzoom - startzoom);
                time *= RawPlayback.currentRecording.Duration;
                float[] limits = RawPlayback.currentMetaFile.GetRegionLimits(region, RawPlayback.currentRecording, RecordingSlider.I.LimitBuffer);
                // Mirrors the left handle: at least RegionLengthLimit after the start, within the
                // limits, and never before StartTime.
                if (time < region.StartTime + RecordingSlider.I.RegionLengthLimit)
                    time = region.StartTime + RecordingSlider.I.RegionLengthLimit;
                if (time < limits[0])
                    time = limits[0];
                if (time > limits[1])
                    time = limits[1];
                if (time < region.StartTime) time = region.StartTime;
                region.EndTime = time;
                OnPointerEnter(null);
                RawPlayback.GoToS(time);
            }

            // Playback resumes only once both handles are released.
            if (!leftHandle.dragging && !rightHandle.dragging && continuePlaying)
            {
                RawPlayback.PlayS();
                continuePlaying = false;
            }

            // Runs on the first frame after a drag. The region already holds the new times, and
            // the command carries both the new and the previous values for undo.
            if (editing && !left_right_edit)
            {
                editing = false;
                CommandManager.Execute(
                    new CommandRegion(RawPlayback.currentRecording, region, region.StartTime, region.EndTime, previousLeft, previousRight)
                    );
                StoreWarehouse.Get<StoreRecMetaFile>().Save(RawPlayback.currentRecording.MetafilePath, RawPlayback.currentMetaFile);
            }

            // The selected region gets a white background and a green play icon; other regions get
            // light grey and white. Both keep the background's current alpha, scaled from 0..1 to
            // a byte.
            bgImg.color = RawPlayback.region != region ? Colors.LightGreyA((byte)(bgImg.color.a * 0xff)) : Colors.WhiteA((byte)(bgImg.color.a * 0xff));
            playImg.color = RawPlayback.region != region ? Colors.WhiteA((byte)(bgImg.color.a * 0xff)) : Colors.GreenA((byte)(bgImg.color.a * 0xff));
            playImg.sprite = RawPlayback.region == region && RawPlayback.PlayingS ? pauseIcon : playIcon;

            startTime.text = (region.StartTime).ToString("0.00");
            // endTime shows the region's length, not its end. Example: a region from 2 to 4 s
            // shows 2.00.
            endTime.text = (region.EndTime - region.StartTime).ToString("0.00");

            progress.gameObject.SetActive(RawPlayback.region == region);
            // Example: a region starting at 2 s with duration 4 and the playhead at 3 s gives a
            // fill of 0.25.
            if (RawPlayback.region == region)
                progress.fillAmount = (RawPlayback.S_CurrentTime - region.StartTime) * 1f / region.Duration;

            // Locks the special key while the name is being edited or the error panel is open.
            if (nameField.isFocused || sameNameErrorPanel.activeSelf)
                StudioInput.LockKey(StudioKey.SPECIAL_KEY);

            // Without the special key held, the hover controls are hidden every frame.
            // OnPointerExit still keeps them shown during editing.
            if (!StudioInput.GetKey(StudioKey.SPECIAL_KEY))
                OnPointerExit(null);
        }

        public void CloseSameNameErrorPanel()
        {
            sameNameErrorPanel.SetActive(false);
            sameNameErrorOutline.enabled = false;
            nameField.text = region.name;
        }

        public void Rename()
        {
            // Order matters: an unchanged name is accepted before the duplicate check, so a region
            // never clashes with itself.
            nameField.text = nameField.text.Trim();
            if (region.name == nameField.text)
            {
                editing = false;
                sameNameErrorPanel.SetActive(false);
                sameNameErrorOutline.enabled = false;
                return;
            }

            // A blank name reverts the field to the stored name.
            if (string.IsNullOrEmpty(nameField.text.Trim()))
            {
                nameField.text = region.name;
                sameNameErrorPanel.SetActive(false);
                sameNameErrorOutline.enabled = false;
                return;
            }

            // A clash shows the error and keeps the typed text; CloseSameNameErrorPanel reverts
            // it.
            if (RawPlayback.currentMetaFile.RegionNameExists(nameField.text))
            {
                sameNameErrorPanel.SetActive(true);
                sameNameErrorOutline.enabled = true;
                return;
            }

            sameNameErrorPanel.SetActive(false);
            sameNameErrorOutline.enabled = false;
            region.name = nameField.text;
            editing = false;
            StoreWarehouse.Get<StoreRecMetaFile>().Save(RawPlayback.currentRecording.MetafilePath, RawPlayback.currentMetaFile);
            return;
        }

        public void RemoveRegion()
        {
            // Drops the playback selection first, so playback does not keep the removed region.
            if (RawPlayback.region == region)
                RawPlayback.region = null;
            // The container is reset on undo and redo too, so its panels match the restored or
            // removed region.
            CommandManager.Execute(
                    new CommandRegionRemove(RawPlayback.currentRecording, RawPlayback.currentMetaFile, region)
                    .OnUndoOrRedo(() => { container.Reset(); })
                    );
            StoreWarehouse.Get<StoreRecMetaFile>().Save(RawPlayback.currentRecording.MetafilePath, RawPlayback.currentMetaFile);
            container.Reset();
        }

        public void PlayRegion()
        {
            // Works as a toggle: pressing while this region plays pauses it; otherwise it selects
            // this region and plays.
            if (RawPlayback.region == region && RawPlayback.PlayingS)
            {
                RawPlayback.PauseS();
                return;
            }

            RawPlayback.region = region;
            RawPlayback.PlayS();
        }

        public Vector3 GetLocalPoint(Vector3 pos)
        {
            Vector2 localPos;
            // Uses the current mouse position. pos is returned only when the conversion fails.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(parentTrans, Input.mousePosition, null, out localPos))
            {
                return localPos;
            }
            return pos;
        }

        public float GetTime(Vector3 position)
        {
            // Fraction of the parent width times the duration, without applying the zoom window.
            float sliderpos = GetLocalPoint(position).x * 1f / parentTrans.rect.width;
            return RawPlayback.currentRecording.Duration * sliderpos;
        }

        public float GetNormalizedTime(Vector3 position)
        {
            // Not clamped, so a pointer outside the strip gives values below 0 or above 1. The
            // drag code clamps afterwards, in seconds.
            return GetLocalPoint(position).x / parentTrans.rect.width;
        }

        public void SelectRegion()
        {
            // Toggles the playback selection between this region and none.
            if (RawPlayback.region == region)
                RawPlayback.region = null;
            else
                RawPlayback.region = region;
        }

        public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
        {
            foreach (GameObject o in activeOnHover)
            {
                o.SetActive(true);
            }
        }

        public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Hover controls stay visible while the name is being edited or the error panel is
            // open.
            if (!nameField.isFocused && !sameNameErrorPanel.activeSelf)
            {
                foreach (GameObject o in activeOnHover)
                {
                    o.SetActive(false);
                }
            }
        }

        public void MakeRecordingSnippet()
        {
            // The snippet's name is the recording's name, a hyphen and the region name. It covers
            // StartTime to EndTime.
            string filename = CrossPlatform.Purename(RawPlayback.currentRecording.fullpath) + "-" + region.name;
            var recInfo = RawPlayback.currentRecording.ExtractSnip(filename, region.StartTime, region.EndTime);
            var parentFolder = CrossPlatform.ParentFolder(recInfo.fullpath);
            var snippetFilename = CrossPlatform.Filename(recInfo.fullpath);
            // Adds the new file to the explorer as a permanent row, then re-sorts the rows.
            ExplorerPanel.I.CreateTempFile(ExplorerRow.GetRow(parentFolder), snippetFilename).isTemp = false;
            ExplorerPanel.I.SortRows();
        }
    }

    /// <summary>
    /// Records drag state and the pointer's screen position; RegionPanel reads both every frame to
    /// move its region.
    /// </summary>
    public class RegionPanelHandle : MonoBehaviour, UnityEngine.EventSystems.IDragHandler, UnityEngine.EventSystems.IEndDragHandler
    {
        [HideInInspector]
        public bool dragging;
        [HideInInspector]
        public Vector2 position;
        public CustomTip tip;
        public GameObject extender;
        public Jalvorix.Smartsuit.Studio.RegionPanel panel;

        public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Locks the tooltip in place and shows the extender while dragging.
            tip.lockOn = true;
            dragging = true;
            position = eventData.position;
            extender.SetActive(true);
        }

        void Update()
        {
            // Outside a drag, the extender shows only while the region is still being created.
            if (panel.UnderConstruction && !dragging)
                extender.SetActive(true);
            else if (!panel.UnderConstruction && !dragging)
                extender.SetActive(false);
        }

        public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            tip.lockOn = false;
            dragging = false;
            extender.SetActive(false);
            // Saves on release, in addition to the save made when RegionPanel commits the edit.
            StoreWarehouse.Get<StoreRecMetaFile>().Save(RawPlayback.currentRecording.MetafilePath, RawPlayback.currentMetaFile);
        }
    }

    public class UnfocusRegionBtn : MonoBehaviour
    {
        public void UnfocusRegion()
        {
            RawPlayback.region = null;
        }
    }

    public class ResetAdvancedPlaybackToHide : StudioBehavior
    {
        void Start()
        {
            base.Start();
            // Advanced playback is turned off every time this object starts.
            ResetAdvancedPlayback(null);
        }

        public void ResetAdvancedPlayback(Jalvorix.Studio.Solution solution)
        {
            Debug.Log("Reseting advanced playback");
            SetSetting(Jalvorix.Studio.SolutionSettingsManager.Setting.studio_advanced_playback, false);
        }
    }
}
