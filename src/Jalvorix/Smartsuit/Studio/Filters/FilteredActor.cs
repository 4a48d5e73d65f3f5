/*
 * Per-actor component that owns an ordered list of filters and drives them for live and playback
 * actors. Playback actors load their filters from the recording metafile, and live actors take the
 * enabled live filters. Filters are kept sorted by Order and started one frame after binding. Each
 * received frame updates the timestamp and frame index, then passes through every active,
 * non-removed filter. Per-frame hooks and widgets run mostly for the selected actor in advanced
 * playback, and preprocessing runs under the Preprocessing flag until PreprocessAllDone clears it.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using Jalvorix.Smartsuit.Kinematics;
using Jalvorix.Smartsuit.Studio.Widgets;
using Jalvorix.Studio;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Jalvorix.Smartsuit.Studio.Filters {
    public class FilteredActor : SmartsuitStudioLinked<SmartsuitStudioActor> {
        public static FilteredActor selectedActor;

        /// <summary>
        /// The list is re-sorted by Filter.Order after each bind. RemoveFilter only flags a filter,
        /// so it stays in the list.
        /// </summary>
        private List<Filter> filters = new List<Filter>();

        private RawPlayback playback;

        public StudioEvent OnPrepareForPreprocess;
        public StudioEvent OnPreprocessDone;

        public RecInfoReference activeRecording;

        public FloatReference playbackSpeed;

        public bool Preprocessing { get; private set; }

        private int frameCount;
        private int currentFrame;
        private float timestamp;
        private float accumulatedTimestamp;

        private bool preparedForPreprocessing;
        private float previousStart;
        private float previousEnd;
        private float lastTime;
        private bool lastLoop;
        private bool playAfterPreprocess;
        private float lastSpeed = 1f;

        /// <summary>
        /// Starts at -2 so the first live frame does not trigger the rewind check in
        /// CalculateTimestamp.
        /// </summary>
        private float previousTimestamp = -2f;

        private RecRegion previousRegion;

        public IKbody Kinematic;

        private void Start() {
            base.Start();
            Kinematic = new IKbody(GetComponent<Animator>());
            playback = GetComponent<RawPlayback>();

            // Playback actors forward loop restarts to their filters. Live actors instead get
            // every live filter currently enabled in LiveFiltersManager.
            if (Actor.isPlayback)
                RawPlayback.OnStartLoop += NotifyStartLoop;
            else {
                string[] defaults = StoreWarehouse.Get<StoreDefaultLiveFilters>().Get();
                for (int i = 0; i < LiveFiltersManager.I.FilterStructs.Length; ++i)
                    if (LiveFiltersManager.I.IsFilterEnabled(i))
                        AddFilter(LiveFiltersManager.I.FilterStructs[i]);
            }

            Actor.OnReserect += Actor_OnReserect;
            Actor.OnSetBodyModel += Actor_OnSetBodyModel;
        }

        private void Actor_OnSetBodyModel() {
            if (Actor.actorAlive && Actor.isPlayback) {
                StartCoroutine(OnSetBodyModel());
            }
        }

        /// <summary>
        /// Marks the first filter dirty, then preprocesses. Playback resumes afterwards only if it
        /// was playing just after preprocessing started.
        /// </summary>
        IEnumerator OnSetBodyModel() {
            if (filters.Count > 0)
                filters[0].MarkDirty();

            PreprocessAllFilters();

            bool playing = RawPlayback.PlayingS;

            while (Preprocessing) {
                yield return null;
            }

            if (playing) {
                RawPlayback.PlayS();
            }
        }

        /// <summary>
        /// After the actor is revived, each filter's body-model and data requirements are requested
        /// again one frame later.
        /// </summary>
        private void Actor_OnReserect() {
            foreach(var flt in filters)
                StartCoroutine(ApplyFilterRequirements(flt));
        }

        void NotifyStartLoop() {
            foreach (Filter filter in filters)
                filter.OnStartLoop();
        }

        /// <summary>
        /// Live actors count the frames received here; playback actors use the recording info.
        /// </summary>
        public int TotalFrames {
            get {
                if (Actor.isLive)
                    return frameCount;
                else
                    return playback.Info.FramesCount;
            }
        }

        /// <summary>
        /// For live actors the duration is the timestamp accumulated so far.
        /// </summary>
        public float Duration {
            get {
                if (Actor.isLive)
                    return timestamp;
                else
                    return playback.Info.Duration;
            }
        }

        public float Timestamp {
            get {
                // Clamps negative time to 0.
                return Mathf.Max(timestamp, 0);
            }
        }

        public float NormalizedTimestamp {
            get {
                // Live actors always report 1. Playback divides current time by recording
                // duration; for example, 3 s of 12 s gives 0.25.
                if (Actor.isLive)
                    return 1;
                else
                    return playback.CurrentTime / RawPlayback.currentRecording.Duration;
            }
        }

        public int GetFilterIndex(Filter filter) {
            return filters.IndexOf(filter);
        }

        public int GetFilterCount() {
            return filters.Count;
        }

        public Filter GetFilterAtIndex(int index) {
            return filters[index];
        }

        /// <summary>
        /// The filter is only flagged removed and marked dirty before PRemove runs. It stays in the
        /// list, and a later AddFilter with the same type reuses it.
        /// </summary>
        public void RemoveFilter(Filter filter) {
            Debug.LogWarning("Removing filter "+filter.Title);
            filter.removed = true;
            filter.MarkDirty();
            filter.PRemove();
        }

        /// <summary>
        /// Reuses the last existing filter of the same type instead of creating a duplicate. New
        /// filters on playback actors are also added to the current metafile.
        /// </summary>
        public Filter AddFilter(FilterStruct f) {
            Filter targetFilter = null;

            foreach (var el in filters)
                if (f.type == el.GetType()) {
                    targetFilter = el;
                }

            if (!targetFilter) {
                targetFilter = CreateAndStartFilter(f);

                if (Actor.isPlayback)
                    RawPlayback.currentMetaFile.filters.Add(targetFilter);
            }

            // Re-adding a filter clears any earlier removal flag.
            targetFilter.removed = false;

            //disable others
            if (targetFilter.Group != FilterGroup.NONE)
                foreach (var group in filters)
                    if (group != targetFilter && group.Group == targetFilter.Group)
                        group.removed = true;

            // Requirements are applied without the one-frame delay used on revive.
            if (Actor.isPlayback) Save();
            targetFilter.MarkDirty();

            StartCoroutine(ApplyFilterRequirements(f, false));

            return targetFilter;
        }

        /// <summary>
        /// Runs only for live, alive actors. It asks the suit to switch the body model and the
        /// raw/fused data mode when the filter needs something other than the current state, and
        /// shows a notification. Other requirement values leave the state unchanged.
        /// </summary>
        IEnumerator ApplyFilterRequirements(IFilterSetup f, bool inAFrame = true) {
            if (inAFrame) {
                yield return null;
            }

            if (Actor.isLive && Actor.actorAlive) {
                switch (f.RequirementBodyModel) {
                    case FilterSuitBodyModelMode.BODY_MODEL:
                        if (!Actor.CurrentState.isRunningBodyModel) {
                            Actor.RequestBodyData();

                            NotificationManager.I.ShowNotification(
                                new NotificationOptions(
                                    "Requesting body model for " + f.Title,
                                    5
                                    )
                                );
                        }

                        break;

                    case FilterSuitBodyModelMode.NO_BODY_MODEL:
                        if (Actor.CurrentState.isRunningBodyModel) {
                            Actor.RequestNoBodyData();
                            NotificationManager.I.ShowNotification(new NotificationOptions("Requesting no body model for " + f.Title, 5));
                        }

                        break;
                }

                switch (f.RequirementData) {
                    case FilterSuitDataMode.FUSED_DATA:
                        if (!Actor.CurrentState.isUsingFuseData) {
                            Actor.RequestFusedData();
                            NotificationManager.I.ShowNotification(new NotificationOptions("Requesting fused data for " + f.Title, 5));
                        }
                        break;

                    case FilterSuitDataMode.RAW_DATA:
                        if (Actor.CurrentState.isUsingFuseData) {
                            Actor.RequestRawData();
                            NotificationManager.I.ShowNotification(new NotificationOptions("Requesting raw data for " + f.Title, 5));
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the whole current metafile, which also holds other actors' filters, to the
        /// recording's metafile path.
        /// </summary>
        public void Save() {
            if (Actor.isPlayback)
                StoreWarehouse.Get<StoreRecMetaFile>().Save(RawPlayback.currentRecording.MetafilePath,
                    RawPlayback.currentMetaFile);
        }

        /// <summary>
        /// Loading a playback file rebuilds the list from the metafile, binding only filters whose
        /// actorName matches this actor's HubID.
        /// </summary>
        protected override void OnPlaybackFileLoaded() {
            if (Actor.isPlayback) {
                ClearFilters();

                foreach (var filter in RawPlayback.currentMetaFile.filters) {
                    if (filter.actorName == Actor.HubID)
                        BindAndStartFilter(filter);
                }
            }
        }

        protected override void OnPlaybackFileUnloaded() {
            if (Actor.isPlayback)
                ClearFilters();
        }

        protected override void OnLiveFilterActivated(int index) {
            if (Actor.isLive)
                AddFilter(LiveFiltersManager.I.FilterStructs[index]);
        }

        Filter CreateAndStartFilter(FilterStruct filterStruct) {
            Filter filter = filterStruct.CreateFilter();
            BindAndStartFilter(filter);
            return filter;
        }

        /// <summary>
        /// The list is re-sorted by Order after each add, and PStart is deferred to the next frame.
        /// </summary>
        void BindAndStartFilter(Filter filter) {
            filter.actorName = Actor.HubID;
            filter.FilteredActor = this;
            filters.Add(filter);
            filters = filters.OrderBy(x => x.Order).ToList();

            ExecuteOnNextFrame(() => filter.PStart());
        }

        void ClearFilters() {
            foreach (var filter in filters) {
                filter.PDestroy();
            }

            filters.Clear();
        }

        /// <summary>
        /// Collects the filters first so the list is not modified while it is being iterated, then
        /// removes and destroys every filter of that live filter's type.
        /// </summary>
        protected override void OnLiveFilterDeactivated(int index) {
            if (Actor.isLive) {
                List<Filter> toDelete = new List<Filter>();

                foreach (var filter in filters)
                    if (filter.GetType() == LiveFiltersManager.I.FilterStructs[index].type) {
                        toDelete.Add(filter);
                    }

                foreach (var filter in toDelete) {
                    filters.Remove(filter);
                    filter.PDestroy();
                }
            }
        }


        /// <summary>
        /// Time and frame index are updated before the filters run, so each filter sees this
        /// frame's values. The IFilterBeforeGizmo components run once, just before the first active
        /// filter. If no filter ran, they are disposed instead.
        /// </summary>
        protected override void FrameReceived(ref Frame hub) {
            CalculateTimestamp(ref hub);
            CalculateCurrentFrame(ref hub);

            bool filtersStarted = false;
            foreach (Filter filter in filters)
                if (filter.active && !filter.removed) {
                    if (!filtersStarted) {
                        foreach (var x in GetComponents<IFilterBeforeGizmo>())
                            x.Do(filter);

                        filtersStarted = true;
                    }

                    filter.PAfterFrame(timestamp, currentFrame, hub);
                }

            if (!filtersStarted) {
                foreach (var x in GetComponents<IFilterBeforeGizmo>()) {
                    x.Dispose();
                }
            }

            // Live actors report the frame back only after all filters have run.
            if (Actor.isLive)
                Actor.FiltersApplied(ref hub);
        }

        /// <summary>
        /// Per-filter update and widget display happen only for the selected actor with advanced
        /// playback on; otherwise widgets are hidden. PUpdateAlways runs for every active,
        /// non-removed filter in any mode.
        /// </summary>
        private void Update() {
            if (Actor.actorAlive && Actor.isPlayback) {
                bool athis = this.GetSetting<bool>(SolutionSettingsManager.Setting.studio_advanced_playback) && Panel_FilterMaster.SelectedActor == this;

                if (athis) {
                    foreach (Filter filter in filters) {
                        if (!filter.removed && filter.active) {
                            filter.PUpdate();

                            if (filter.ShowGizmo)
                                filter.ShowWidgets();
                            else
                                filter.HideWidgets();
                        } else
                            filter.HideWidgets();
                    }
                } else {
                    foreach (Filter filter in filters)
                        filter.HideWidgets();
                }
            }

            foreach (Filter filter in filters) {
                if (!filter.removed && filter.active) {
                    filter.PUpdateAlways();
                }
            }
        }

        private void LateUpdate() {
            // Uses the same gating as Update: only the selected actor in advanced playback gets
            // PLateUpdate.
            if (Actor.actorAlive && Actor.isPlayback && this.GetSetting<bool>(SolutionSettingsManager.Setting.studio_advanced_playback) && Panel_FilterMaster.SelectedActor == this) {
                foreach (Filter filter in filters) {
                    if (!filter.removed && filter.active) {
                        filter.PLateUpdate();
                    }
                }
            }

            CopySettingsFromDummyLive();
        }

        /// <summary>
        /// Every frame, each live filter copies field values from LiveFiltersManager's dummy of the
        /// same type, so edits made on the dummy reach every live actor. A missing dummy throws.
        /// </summary>
        void CopySettingsFromDummyLive() {
            if (Actor.isLive)
                foreach (Filter filter in filters) {
                    Filter dummy = LiveFiltersManager.I.GetDummy(filter.GetType());

                    if (!dummy) {
                        throw new UnityException("Failed to find dummy for filter " + filter.GetType().Name);
                    }

                    foreach (FilterField field in filter.Fields) {
                        field.info.SetValue(filter, field.info.GetValue(dummy));
                    }
                }
        }

        /// <summary>
        /// Live hub timestamps can jump back. When one drops by more than 2 s, the offset is reset
        /// so time keeps increasing. Example: with timestamp 10 and previous hub 10, a new hub of
        /// 0.5 gives offset 9.5 and timestamp 10.
        /// </summary>
        private void CalculateTimestamp(ref Frame hub) {
            if (Actor.isLive) {
                if (previousTimestamp - hub.timestamp > 2f) {
                    accumulatedTimestamp = timestamp - hub.timestamp;
                }
                
                timestamp = accumulatedTimestamp + hub.timestamp;

                previousTimestamp = hub.timestamp;
            } else
                timestamp = hub.state.playbackTime;
        }

        private void CalculateCurrentFrame(ref Frame hub) {
            if (Actor.isLive) {
                // The live frame index is the count of frames received, starting at 0.
                currentFrame = frameCount++;
            } else {
                currentFrame = hub.state.currentFrame;
            }
        }

        /// <summary>
        /// Only the first filter is told to run preprocessing, and Preprocessing stays true until
        /// PreprocessAllDone is called. With no filters nothing starts and the flag is left as it
        /// is. Live actors throw.
        /// </summary>
        public void PreprocessAllFilters() {
            if (Actor.isPlayback) {
                if (filters.Count > 0) {
                    Preprocessing = true;
                    filters[0].RunPreprocessAll();
                }
            } else
                throw new FilteredActorException("Can't preprocess filters for live characters");
        }

        /// <summary>
        /// Looks only at the first filter of the exact type and returns false if it is flagged
        /// removed.
        /// </summary>
        public bool HasFilter(Type type) {
            foreach (var fil in filters)
                if (fil.GetType() == type) return !fil.removed;

            return false;
        }

        /// <summary>
        /// Saves the zoom range, playback time, loop, speed and region, then widens the zoom to the
        /// full 0..1 range. RestoreFromPreprocessing puts them back only after this has run, and
        /// only once per preparation.
        /// </summary>
        public void PrepareForPreprocessing() {
            OnPrepareForPreprocess.Raise();

            preparedForPreprocessing = true;

            previousStart = MemoryBehavior.GetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0.0f);
            previousEnd = MemoryBehavior.GetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1.0f);
            lastTime = RawPlayback.S_CurrentTime;
            lastLoop = RawPlayback.LoopS;
            lastSpeed = playbackSpeed.Value;
            previousRegion = RawPlayback.region;

            MemoryBehavior.SetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0.0f);
            MemoryBehavior.SetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1.0f);
        }

        public void RestoreFromPreprocessing() {
            if (preparedForPreprocessing) {
                preparedForPreprocessing = false;

                MemoryBehavior.SetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_START, previousStart);
                MemoryBehavior.SetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_END, previousEnd);
                RawPlayback.region = previousRegion;
                RawPlayback.LoopS = lastLoop;
                playbackSpeed.Value = lastSpeed;

                // Seeking back to the saved time happens after the other settings are restored.
                RawPlayback.GoToS(lastTime);

                OnPreprocessDone.Raise();
            }
        }

        public void PreprocessAllDone() {
            Preprocessing = false;
        }

        /// <summary>
        /// Stamps each filter with this actor's HubID, then appends all filters to the active
        /// recording's metafile and saves it. Each call appends the full list again.
        /// </summary>
        public void SaveLiveMetaFile() {
            if (Actor.isLive && Actor.actorAlive) {
                foreach (Filter filter in filters) {
                    filter.actorName = Actor.HubID;
                }
                RecMetaFile meta = StoreWarehouse.Get<StoreRecMetaFile>().Load(
                    activeRecording.Value.MetafilePath
                    );

                meta.filters.AddRange(filters);

                StoreWarehouse.Get<StoreRecMetaFile>().Save(
                    activeRecording.Value.MetafilePath,
                    meta
                    );
            }
        }

        /// <summary>
        /// Acknowledgement 0x64 on a live actor schedules each filter's OnLiveActorReset 0.15 s
        /// later.
        /// </summary>
        protected override void OnAcknowledgementReceived(byte cmd) {
            if (cmd == 0x64 && Actor.isLive)
                foreach (Filter filter in filters)
                    try {
                        Debug.Log("Calling onliveactorreset for "+name);
                        StartCoroutine(ExecuteAfterSeconds(0.15f, () => filter.OnLiveActorReset()));
                        
                    } catch (Exception e) {
                        Debug.LogError("Filter " + filter.Title + " failed to process the OnLiveActorReset:" + e.Message + "\n" + e.StackTrace);
                    }
        } 

        /// <summary>
        /// A wait of zero seconds becomes a single-frame wait.
        /// </summary>
        IEnumerator ExecuteAfterSeconds(float seconds, Action act) {
            if (seconds == 0)
                yield return null;
            else {
                yield return new WaitForSeconds(seconds);
            }

            act();
        }
    }
}
