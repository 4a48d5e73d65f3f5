/*
 * Builds and rebuilds the list of filter rows for one playback actor. Each row is a clone of the
 * `timeline` template that sits under `container`. Loading a playback file shows the filters of
 * the first playback actor, picking a suit in memory switches to that actor, and unloading clears
 * the rows. Every add or remove goes to `SelectedActor` first, then rebuilds the whole list from
 * that actor. The panel is active only while the advanced playback setting is on.
 */
using UnityEngine;
using Jalvorix.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio.UI;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    [StudioGenericComponent]
    public class FilterMasterPanel : StudioBehavior {

        public Transform container;
        public FilterTimelineContainer timeline;
        public Transform detailsContainer;
        public FilterPanel filterPanel;

        public FilteredActor SelectedActor { get; private set; }

        /// <summary>
        /// Set in `Awake`, so it points at the most recently awakened panel.
        /// </summary>
        public static FilterMasterPanel I;

        bool _live;

        public bool Live {
            get {
                return _live;
            }
            set {
                _live = value;
            }
        }

        void Awake () {
            I = this;
        }

        void Start () {
            base.Start();
            // The panel starts hidden unless advanced playback is enabled. `OnSettingChange`
            // toggles it later.
            gameObject.SetActive(GetSetting<bool>(SolutionSettingsManager.Setting.studio_advanced_playback));
        }

        protected override void OnPlaybackFileUnloaded() {
            CleanOldFilters();
        }

        protected override void OnPlaybackFileLoaded() {
            // Only the first playback actor is shown after a load. With no playback actors, the
            // old rows stay cleared by the earlier unload and nothing is built.
            if ( ActorsManager.I.playbackActors.Count > 0 ) {
                InitializeForActor(ActorsManager.I.playbackActors[0].GetComponent<FilteredActor>());
            }
        }

        protected override void OnMemorySettingChange(MemoryBehavior.StudioMemorySetting setting, object value) {
            if ( setting == MemoryBehavior.StudioMemorySetting.SELECTED_PLAYBACK_SUIT) {
                // The memory value must be a `SmartsuitStudioActorValuable` whose actor carries a
                // `FilteredActor` component.
                InitializeForActor(( (SmartsuitStudioActorValuable) value ).Actor.GetComponent<FilteredActor>());
            }
        }

        /// <summary>
        /// Rebuilds from scratch: it clears the rows, then adds one row per filter on the actor.
        /// Filters flagged `removed` stay on the actor but get no row.
        /// </summary>
        void InitializeForActor(FilteredActor factor ) {
            Debug.LogWarning("Initializgin for actor : " + factor.name);
            SelectedActor = factor;
                       
            CleanOldFilters();
            for ( int i = 0; i < SelectedActor.GetFilterCount() ; i++) {
                if ( !SelectedActor.GetFilterAtIndex(i).removed ) {
                    CreateFilterLine(SelectedActor.GetFilterAtIndex(i));
                }
            }
        }

        void CleanOldFilters() {
            Debug.LogWarning("Clearing old filters...");
            // Walks backwards over the children and skips the template row, so the template is
            // kept for later clones.
            for (int i = container.childCount - 1; i >= 0; i--) {
                if ( container.GetChild(i).gameObject != timeline.gameObject) {
                    Destroy(container.GetChild(i).gameObject);
                }
            }
        }

        [StudioGenericMethod]
        public void AddFilter() {
            // Adds the filter stored as the selected filter in memory. If none is stored, it falls
            // back to the first entry of `Sources.filters`.
            AddFilter(MemoryBehavior.GetMemorySetting<IValuable>(MemoryBehavior.StudioMemorySetting.SELECTED_FILTER, Sources.filters[0]) as FilterStruct);
        }

        public void AddFilter(FilterStruct filterInfo) {
            SelectedActor.AddFilter(filterInfo);
            // The full rebuild makes the new filter's row appear in the actor's own order.
            InitializeForActor(SelectedActor);
        }

        public void RemoveFilter(Type type ) {
            // Matches are collected first and removed afterwards, so removal never shifts the
            // indices the loop is still reading. Only filters whose runtime type equals `type`
            // exactly are matched; subclasses are not.
            List<Filter> filterToRemove = new List<Filter>();
            for ( int i = 0; i < SelectedActor.GetFilterCount(); i ++) {
                if ( SelectedActor.GetFilterAtIndex(i).GetType() == type) {
                    filterToRemove.Add(SelectedActor.GetFilterAtIndex(i));
                }
            }
            foreach ( Filter filterToR in filterToRemove) {
                SelectedActor.RemoveFilter(filterToR);
            }
            InitializeForActor(SelectedActor);
        }
               
        void CreateFilterLine(Filter filter) {
            // `Init` runs before the clone is activated, so its `Start` sees a filter. The
            // template itself is never initialised and deactivates itself in
            // `FilterTimelineContainer.Start`.
            FilterTimelineContainer line = Instantiate(timeline);
            line.Init(filter);
            line.transform.SetParent(container);
            line.gameObject.SetActive(true);
        }

        protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value) {
            if (setting == SolutionSettingsManager.Setting.studio_advanced_playback) {
                // Here the setting value arrives as an int, with 1 meaning on, while `Start` reads
                // the same setting as a bool.
                gameObject.SetActive((int)value == 1);
            }
        }

        [StudioGenericMethod]
        public void PreProcessAll() {
            // Preprocessing is requested only when the selected actor has at least one filter.
            if (SelectedActor.GetFilterCount() > 0) {
                
                SelectedActor.PreprocessAllFilters();
            }
        }
    }
}
