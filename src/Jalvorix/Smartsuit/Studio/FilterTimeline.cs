/*
 * Draws one curve of a filter as a lane. A `FilterTimelineContainer` creates one lane per curve
 * and calls `Init` before the lane is activated, so `Start` can bind to it. `Start` loads the
 * curve's keys into the `bezier` region and subscribes to curve edits, clicks and changes on the
 * filter. Each frame, `LateUpdate` moves the playhead cursor within the current zoom window and
 * mirrors the filter's state in the indicators. Curve edits are not written to the filter
 * directly; they go through `CommandManager` as `CommandFilterKeysUpdate`, and the lane redraws
 * when the filter raises `OnChange`.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Smartsuit.Studio.UI;
using Jalvorix.Studio;
using Jalvorix.Smartsuit.Studio.Drawing;
using Jalvorix.Smartsuit.Studio.History;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio {
    public class FilterTimeline : StudioBehavior, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler {

        GameObject dragClone;

        public RectTransform cursor;
        public RectTransform timeTrans;
        public RectTransform region;
        public Transform dragContainer;

        public Filter Filter { get; private set; }
        public delegate void FilterTimelineEvent(FilterTimeline timeline);
        /// <summary>
        /// Static, so one subscriber hears clicks from every lane. It is raised by clicks on the
        /// lane and by clicks forwarded from the curve.
        /// </summary>
        public static event FilterTimelineEvent OnSelect;

        public Text title;
        public FilterRegion bezier;
        public bool useWholeKeys;
        public GameObject needsPreprocessingInd;
        public GameObject dirtyInd;

        /// <summary>
        /// Which entry of `Filter.curves` this lane edits and draws. It also selects the curve's
        /// colour and name.
        /// </summary>
        int curveIndex;

        public GameObject leftSide;
        public GameObject rightSide;

        public GameObject settingsPanel;
        public RectTransform settingsBlocker;

        public Text curveTitle;

        public RelativeColumnDrawing drawing;

        public StudioToggle useToggle;
        public Toggle gizmoToggle;
        bool gizmoUpdatedOutside;

        public GameObject timelineHider;

        /// <summary>
        /// Must be called before the lane's `Start` runs; without a filter the lane hides itself.
        /// </summary>
        public void Init(Filter pFilter, int pCurveIndex) {
            Filter = pFilter;
            curveIndex = pCurveIndex;
        }

        void Start() {
            base.Start();
            if (Filter == null) {
                gameObject.SetActive(false);
                return;
            }
            title.text = Filter.Title;
            // The last argument is 0.01 divided by the recording duration. For example, a duration
            // of 20 passes 0.0005.
            bezier.SetKeys(Filter.curves[curveIndex], Filter.GetCurveColor(curveIndex),false,  0.01F / RawPlayback.currentRecording.Duration);
            bezier.OnChangeDone += Bezier_OnChange;
            bezier.OnClick += Bezier_OnClick;
                             
            bezier.OnPanelDrag += OnDrag;
            bezier.OnPanelDragBegin += OnBeginDrag;
            bezier.OnPanelDragEnd += OnEndDrag;
            Filter.OnChange += Filter_OnChange;
            // The side panels appear only on the lane for the first curve, so a filter with
            // several curves shows them once.
            leftSide.SetActive( curveIndex == 0 );
            rightSide.SetActive( curveIndex == 0);
            settingsPanel.SetActive(false);
            curveTitle.text = Filter.GetCurveName(curveIndex);
            drawing.Brush = Filter;
            drawing.Index = (uint) curveIndex;
            useToggle.Toggle.isOn = Filter.active;
            // Every lane of a filter uses the first curve's colour for the toggle, so the toggles
            // match across lanes.
            useToggle.backgroundOn = Filter.GetCurveColor(0);
            gizmoToggle.gameObject.SetActive(Filter.HasGizmo);
        }

        void OnDestroy() {
            base.OnDestroy();
            // Unsubscribes only when a filter was assigned, since a lane without one returns from
            // `Start` before subscribing.
            if (Filter) {
                Filter.OnChange -= Filter_OnChange;
            }
        }

        void Undoable_OnHistoryEvent(Undoable item) {
            
        }


        /// <summary>
        /// Reloads the keys whenever the filter reports a change, for example after a command has
        /// updated the curve.
        /// </summary>
        void Filter_OnChange() {
            bezier.SetKeys(Filter.curves[curveIndex],Filter.GetCurveColor(curveIndex), true, 0.01F / RawPlayback.currentRecording.Duration);
        }

        public void CreateKeyOncurrentFrame() {
            // The new key sits at the current playback progress with value 1. It is then selected
            // and committed through `Bezier_OnChange`, like any manual edit.
            StudioKeyFrame keyFrame = bezier.CreateKeyFrame(RawPlayback.S_CurrentTimeProgress, 1);
            bezier.RefreshBezier();
            StudioKeyFrame.selected = keyFrame;
            Bezier_OnChange();

        }

        void Bezier_OnClick(PointerEventData eventData) {
            OnPointerClick(eventData);
        }

        void Bezier_OnChange() {
            // Sends the region's current points as a command, instead of assigning the curve here,
            // so the edit goes through the shared command path.
            CommandManager.Execute(new CommandFilterKeysUpdate(Filter, curveIndex,  bezier.points));
        }

        public void OpenSettings() {
            settingsPanel.SetActive(true);
            // The blocker is placed at minus five screen sizes and made ten screen sizes large. On
            // a 1920×1080 screen that gives position (-9600, -5400) and size 19200×10800, far
            // beyond the visible area.
            settingsBlocker.position = new Vector2(-Screen.width * 5, - Screen.height * 5);
            settingsBlocker.sizeDelta = new Vector2(Screen.width * 10, Screen.height * 10);
        }

        void LateUpdate () {
            float zoomStart = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
            float zoomEnd = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);

            // Maps playback progress into the zoom window. With a zoom of 0.2–0.6 and progress
            // 0.4, x = 0.2/0.4 = 0.5, so the cursor sits at half the lane width. Progress outside
            // the window gives x below 0 or above 1, which places the cursor outside the lane.
            float x = ( RawPlayback.S_CurrentTimeProgress - zoomStart ) /( zoomEnd - zoomStart );
           
            cursor.localPosition = new Vector3( timeTrans.rect.width * x , 0, 0);
            needsPreprocessingInd.SetActive(Filter.IsPreprocessable);
            dirtyInd.SetActive(Filter.Dirty);
            // Reassigned every frame, so the toggle always reflects `Filter.ShowGizmo`, whatever
            // changed it.
            gizmoToggle.isOn = Filter.ShowGizmo;
            // The lane is covered while the owning actor is preprocessing.
            timelineHider.SetActive(Filter.FilteredActor.Preprocessing);
        }

        public void ShowGizmos(bool val) {
            Filter.ShowGizmo = val;
        }

        public void OnPointerClick(PointerEventData eventData) {
            if (OnSelect != null) {
                OnSelect(this);
            }
        }

        public void OnBeginDrag(PointerEventData eventData) {
           
        }

        public void OnDrag(PointerEventData eventData) {
           
        }

        public void OnEndDrag(PointerEventData eventData) {
                                  
        }

        public void OnPointerEnter(PointerEventData eventData) {

        }

        public void OnPointerExit(PointerEventData eventData) {
            
        }
    }
}
