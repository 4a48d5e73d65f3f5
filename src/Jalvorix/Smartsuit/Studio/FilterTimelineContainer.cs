/*
 * Represents one filter as a row. `Start` creates a `FilterTimeline` lane for each curve of the
 * filter. The row's buttons switch the filter on or off, reset its curves, remove it, and show or
 * hide a debug bubble. Each on/off change calls the filter's enable or disable hook and then saves
 * the owning actor. A row that never received `Init` deactivates itself, which keeps the template
 * row in `FilterMasterPanel` hidden.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    public class FilterTimelineContainer : MonoBehaviour, IFilterProvider {
        public RectTransform filterTimelineContainer;
        public FilterTimeline timelinePrefab;
        public Filter filter;
        bool inited;
        public FilterDebugBubble bubble;

        public void Init(Filter filter) {
            inited = true;
            this.filter = filter;
        }

        public void ToggleVisibility(int state) {
            // State 0 means enabled and any other value means disabled.
            filter.active = state == 0;
            if (filter.active) {
                filter.OnFilterEnabled();
            } else {
                filter.OnFilterDisabled();
            }
            filter.FilteredActor.Save();
        }

        public void EnableFilter() {
            filter.active = true;
            if (filter.active) {
                filter.OnFilterEnabled();
            } else {
                filter.OnFilterDisabled();
            }
            filter.FilteredActor.Save();
        }

        public void DisableFilter() {
            filter.active = false;
            if (filter.active) {
                filter.OnFilterEnabled();
            } else {
                filter.OnFilterDisabled();
            }
            filter.FilteredActor.Save();
        }

        void Start() {
            if (!inited) {
                gameObject.SetActive(false);
                return;
            }

            // Each lane gets the index of its curve. `Init` is called before activation so the
            // lane's own `Start` sees the filter.
            for (int i = 0; i < filter.curves.Count; i++) {
                FilterTimeline timeline = Instantiate(timelinePrefab);
                timeline.Init(filter, i);
                timeline.gameObject.SetActive(true);
                timeline.transform.SetParent(filterTimelineContainer);
            }
        }

        public void ResetFilterCurves() {
            // Each curve is replaced by two keys at times 0 and 1, both with value 1.
            // `NotifyChange` then reports the reset.
            foreach (StudioCurve curve in filter.curves) {
                curve.Clear();

                curve.Add(new BezierFrame() {
                    time = 0,
                    value = 1
                });
                curve.Add(new BezierFrame() {
                    time = 1,
                    value = 1
                });
            }
            filter.NotifyChange();
        }

        public void RemoveFilter() {
            // Only this row is destroyed; the master panel's other rows are not rebuilt.
            filter.FilteredActor.RemoveFilter(filter);
            Destroy(gameObject);
        }

        [ContextMenu("Debug this")]
        public void DebugFilter() {
            bubble.filter = GetFilter();
            bubble.gameObject.SetActive(true);
        }

        [ContextMenu("Hide Debug this")]
        public void HideFilterDebug() {
            bubble.gameObject.SetActive(false);
        }

        public Filter GetFilter() {
            return filter;
        }

        public bool IsLive() {
            return filter.FilteredActor.Actor.isLive;
        }
    }
}
