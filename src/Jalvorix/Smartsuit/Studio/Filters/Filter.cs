/*
 * Base class for animation filters that run in order in a chain owned by a FilteredActor. The
 * constructor reads the type's FilterClass attribute for its metadata and creates one weight curve
 * per CurveCount. Later, reflection gathers FilterParam fields and FilterFunc methods for the
 * editor. The host drives each filter through the P-prefixed wrappers, which forward to protected
 * virtual hooks, record Time and CurrentFrame, and log exceptions thrown by Start and AfterFrame.
 * Preprocessing replays the recording from zero at speed 100 with looping off, and ends on the
 * playback's finish-loop event. RunPreprocessAll walks the chain, running each dirty filter and
 * waiting for its Preprocessing flag to clear before moving to the next.
 */
using System;
using Jalvorix.Smartsuit.Studio.Drawing;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    /// <summary>
    /// Title, Order, Group and the other metadata exposed below come from a FilterClass attribute;
    /// the constructor takes the first one returned for the runtime type, inherited ones included.
    /// </summary>
    [Serializable]
    [FilterClass("Filter", true, 999, true, FilterGroup.NONE, FilterSuitBodyModelMode.NONE, FilterSuitDataMode.NONE)]
    public abstract class Filter : RelativeBrushNull, IDatabaseType, IFilterSetup
    {
        public string actorName;

        #region Instance

        public Guid Guid { get; set; }
        public int Version { get; set; }
        public delegate void OnFilterEvent();

        public bool active;
        public bool removed;
        /// <summary>
        /// Cleared on every filter in the chain by the ShowGizmo setter, so gizmos are switched on
        /// for one filter at a time through that setter.
        /// </summary>
        bool _showGizmo;

        bool showingWidgets;

        public int order;
        /// <summary>
        /// One curve per CurveCount, keyed over normalized time 0..1; SanitizeInstance resizes the
        /// list to CurveCount on the first start.
        /// </summary>
        public List<StudioCurve> curves;


        /// <summary>
        /// Static, so it is shared by all filters; it is true from the start of RunPreprocessEnum
        /// until 0.1 s after its last filter finishes.
        /// </summary>
        public static bool CurrentlyPreprocessing { get; private set; }

        /// <summary>
        /// CurveCount, UseWholeKeys and GetCurveColor are virtual and called here, so overrides run
        /// before the derived constructor body. Awake runs last, after Setup and the curves exist.
        /// </summary>
        public Filter() : base()
        {
            active = true;
            Preprocessing = false;
            var type = GetType();
            var att = (FilterClass)type.GetCustomAttributes(typeof(FilterClass), true)[0];
            Setup = att;

            // Goes through the Dirty setter, so a filter whose IsPreprocessable is false stays
            // clean.
            Dirty = true;

            curves = new List<StudioCurve>();
            for (int i = 0; i < CurveCount; i++)
            {
                curves.Add(new StudioCurve(UseWholeKeys, GetCurveColor(i)));
                // Each curve starts flat at 1 from time 0 to 1, so Weight returns 1 everywhere
                // until keys are edited.
                curves[i].Add(new BezierFrame() {time = 0, value = 1});
                curves[i].Add(new BezierFrame() {time = 1, value = 1});
            }

            Awake();
        }

        public virtual bool HasGizmo => false;

        public bool ShowGizmo
        {
            get { return _showGizmo; }
            set
            {
                //If we are about to put this in true, disable it in others..
                if (value)
                {
                    // The loop also covers this filter and needs FilteredActor to be set; setting
                    // false skips it.
                    for (int i = 0; i < FilterCount; i++)
                    {
                        FilterAt(i)._showGizmo = false;
                    }
                }

                _showGizmo = value;
            }
        }

        /// <summary>
        /// Playback only: finds the approximate vrData sample for time by binary search and blends
        /// it with the next sample through VRTransform.Lerp. For the last sample it returns that
        /// sample unblended.
        /// </summary>
        protected SSRInfo.VRTransform VRControllersAt(float time)
        {
            if (FilteredActor.Actor.isLive)
            {
                throw new UnityException("Can't do that for live actors. I'm sorry.");
            }

            var controllerIndex = SearchUtils.FindIndexApproximateBinarySearch(RawPlayback
                .currentRecording.GetInfo(FilteredActor.Actor.HubID).vrData, time);
            var nextIndex = controllerIndex + 1;
            if (nextIndex < RawPlayback
                .currentRecording.GetInfo(FilteredActor.Actor.HubID).vrData.Count)
            {
                return SSRInfo.VRTransform.Lerp(RawPlayback.currentRecording
                        .GetInfo(FilteredActor.Actor.HubID).vrData[controllerIndex],
                    RawPlayback.currentRecording
                        .GetInfo(FilteredActor.Actor.HubID).vrData[nextIndex],
                    time);
            }
            else
            {
                return RawPlayback.currentRecording
                    .GetInfo(FilteredActor.Actor.HubID).vrData[controllerIndex];
            }
        }

        /// <summary>
        /// For a live actor, builds the value from the current VRInput controllers. For playback,
        /// uses the frame index for Time, clamped into vrData's range. Empty vrData gives a default
        /// VRTransform.
        /// </summary>
        protected SSRInfo.VRTransform VRControllers
        {
            get
            {
                if (FilteredActor.Actor.isLive)
                {
                    return new SSRInfo.VRTransform()
                    {
                        leftControllerPosition = VRInput.LeftController.position,
                        leftControllerRotation = VRInput.LeftController.rotation,
                        rightControllerPosition = VRInput.RightController.position,
                        rightControllerRotation = VRInput.RightController.rotation
                    };
                }
                else
                {
                    if (RawPlayback.currentRecording
                            .GetInfo(FilteredActor.Actor.HubID).vrData.Count > 0)
                    {
                        var index = RawPlayback
                            .currentRecording.GetInfo(FilteredActor.Actor.HubID)
                            .GetFrameByTime(Time);
                        // GetFrameByTime counts recording frames, which may exceed vrData's
                        // length; clamping keeps the index inside vrData.
                        index = Mathf.Clamp(index, 0,
                            RawPlayback.currentRecording.GetInfo(FilteredActor.Actor.HubID).vrData
                                .Count - 1);

                        return RawPlayback
                            .currentRecording.GetInfo(FilteredActor.Actor.HubID).vrData[index];
                    }
                }


                return new SSRInfo.VRTransform();
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Lazy cache filled on the first read of Fields.
        /// </summary>
        private List<FilterField> _fields { get; set; }

        /// <summary>
        /// Collects public fields (GetFields returns public ones only) marked FilterParam, adding
        /// one entry per attribute instance. EditorOnly attributes are dropped outside the editor.
        /// The list is built once and reused.
        /// </summary>
        public List<FilterField> Fields
        {
            get
            {
                if (_fields == null)
                {
                    var type = GetType();
                    _fields = new List<FilterField>();
                    var fields = type.GetFields().Where((prop) => prop.IsDefined(typeof(FilterParam), true));
                    foreach (var info in fields)
                    {
                        var atts = info.GetCustomAttributes(typeof(FilterParam), true);
                        foreach (FilterParam attr in atts)
                        {
                            if (Application.isEditor || attr.EditorOnly != true)
                            {
                                _fields.Add(new FilterField() {info = info, attr = attr});
                            }
                        }
                    }
                }

                return _fields;
            }
        }

        private List<FilterMethod> _methods { get; set; }

        /// <summary>
        /// Same pattern as Fields for public methods marked FilterFunc, such as ResetCurves below;
        /// cached after the first read.
        /// </summary>
        public List<FilterMethod> Methods
        {
            get
            {
                if (_methods == null)
                {
                    var type = GetType();
                    _methods = new List<FilterMethod>();
                    var methods = type.GetMethods().Where((prop) => prop.IsDefined(typeof(FilterFunc), true));
                    foreach (var info in methods)
                    {
                        var atts = info.GetCustomAttributes(typeof(FilterFunc), true);
                        foreach (FilterFunc attr in atts)
                        {
                            if (Application.isEditor || attr.EditorOnly != true)
                            {
                                _methods.Add(new FilterMethod() {info = info, attr = attr});
                            }
                        }
                    }
                }

                return _methods;
            }
        }

        #endregion

        #region Attributes fetching

        /// <summary>
        /// Assigned once in the constructor from the type's FilterClass attribute.
        /// </summary>
        private FilterClass Setup { get; set; }
        public string Title => Setup.Title;

        public int Order => Setup.Order;

        public FilterGroup Group => Setup.Group;

        public bool DisplayInStudio => Setup.DisplayInStudio;

        public bool SupportsLive => Setup.SupportsLive;

        public FilterSuitBodyModelMode RequirementBodyModel => Setup.RequirementBodyModel;

        public FilterSuitDataMode RequirementData => Setup.RequirementData;


        #endregion

        public event OnFilterEvent OnChange;

        /// <summary>
        /// True between StartPreprocessing and FinishPreprocessing; RunPreprocessEnum polls it each
        /// frame.
        /// </summary>
        public bool Preprocessing { get; protected set; }


        /// <summary>
        /// Recording time in seconds, set by PBeforeFrame and PAfterFrame.
        /// </summary>
        protected float Time { get; set; }

        /// <summary>
        /// Time over the recording length, e.g. Time 5 in a 20-second recording gives 0.25; live
        /// actors always get 1.
        /// </summary>
        protected float NormalizedTime
        {
            get
            {
                if (FilteredActor.Actor.isLive)
                {
                    return 1;
                }

                return Time / RawPlayback.currentRecording.Duration;
            }
        }

        /// <summary>
        /// Converts seconds to a frame and clamps it to 0..FramesCount-1, so a time past the end
        /// gives the last frame; live actors get 0.
        /// </summary>
        public int GetFrameByRealTime(float time)
        {
            if (FilteredActor.Actor.isLive)
            {
                return 0;
            }

            var y = RawPlayback.currentRecording.GetInfo(FilteredActor.Actor.HubID).GetFrameByTime(time);
            y = Mathf.Clamp(y, 0, RawPlayback.currentRecording.GetInfo(FilteredActor.Actor.HubID).FramesCount - 1);
            return y;
        }

        /// <summary>
        /// Scales a 0..1 fraction by the recording length, e.g. 0.5 of 10 s looks up frame at 5 s.
        /// </summary>
        public int GetFrameByRelativeTime(float relativeTime)
        {
            if (FilteredActor.Actor.isLive)
            {
                return 0;
            }

            var realTime = RawPlayback.currentRecording.Duration * relativeTime;
            return GetFrameByRealTime(realTime);
        }

        /// <summary>
        /// Set only by PAfterFrame.
        /// </summary>
        protected int CurrentFrame { get; set; }

        public FilteredActor FilteredActor { get; set; }

        public virtual void OnFilterEnabled()
        {
            Debug.Log("Filter enabled");
        }

        public virtual void OnFilterDisabled()
        {
            Debug.Log("Filter disabled");
        }

        /// <summary>
        /// Read when curves are created, in the constructor and SanitizeInstance; changing it later
        /// leaves existing curves as they are.
        /// </summary>
        public virtual bool UseWholeKeys => false;


        /// <summary>
        /// When false, Dirty always reads false, and RunPreprocess and RunPreprocessEnum skip this
        /// filter.
        /// </summary>
        public virtual bool IsPreprocessable => true;

        public virtual int CurveCount => 1;

        public virtual Color GetCurveColor(int i) => Color.white;

        public virtual string GetCurveName(int i) => string.Empty;


        public virtual string GetDebugMessage()
        {
            return
                "This is a debug messaage, \noverride GetDebugMessage in your filter to add your own text here, yeeeiii.";
        }

        /// <summary>
        /// Matches the exact runtime type, not subclasses, and returns the first match in chain
        /// order, or null.
        /// </summary>
        public T GetFilterOfType<T>() where T : Filter
        {
            for (int i = 0; i < FilterCount; i++)
            {
                var e = FilterAt(i);
                if (e.GetType() == typeof(T))
                {
                    return (T) e;
                }
            }

            return null;
        }

        /// <summary>
        /// Like GetFilterOfType but returns every exact match in chain order; an empty array when
        /// none.
        /// </summary>
        public T[] GetFiltersOfType<T>() where T : Filter
        {
            var l = new List<T>();
            for (int i = 0; i < FilterCount; i++)
            {
                var e = FilterAt(i);
                if (e.GetType() == typeof(T))
                {
                    l.Add((T) e);
                }
            }

            return l.ToArray();
        }


        [Obsolete("Use Dirty")] protected bool _dirty { get; private set; }

        [Obsolete("Use MarkDirty instead to mark it set dirty, but access it normally from here, it's all good.")]
        public bool Dirty
        {
            // Reads and writes are both gated by IsPreprocessable, so a non-preprocessable filter
            // can never become dirty.
            get => IsPreprocessable ? _dirty : false;
            set { _dirty = IsPreprocessable ? value : false; }
        }

        #region Shortcut functions

        /// <summary>
        /// Looks up the Animator on the FilteredActor's object each call; null when FilteredActor
        /// tests false.
        /// </summary>
        public Animator Animator
        {
            get
            {
                if (FilteredActor)
                {
                    return FilteredActor.GetComponent<Animator>();
                }

                return null;
            }
        }

        public int TotalFrames => FilteredActor.TotalFrames;
        public float Duration => FilteredActor.Duration;

        public int FilterIndex => FilteredActor.GetFilterIndex(this);
        public int FilterCount => FilteredActor.GetFilterCount();

        public Filter FilterAt(int index) => FilteredActor.GetFilterAtIndex(index);

        /// <summary>
        /// Marks this filter and every later one in the chain dirty, e.g. index 2 in a chain of 5
        /// marks filters 2, 3 and 4, while earlier ones are untouched; then saves.
        /// </summary>
        public void MarkDirty()
        {
            for (int i = FilterIndex; i < FilterCount; i++)
            {
                var filt = FilterAt(i);
                filt.Dirty = true;
            }

            Save();
        }

        protected virtual void FilterChanged(Filter filter)
        {
        }

        #endregion

        #region Generic functions

        /// <summary>
        /// An index at or past the curve count logs a warning and returns 0 instead of throwing.
        /// </summary>
        public float Weight(float normalizedTime, int curveIndex = 0)
        {
            if (curveIndex >= curves.Count)
            {
                Debug.LogWarning("You are trying to access a curve out of index. Behave yourself.");
                return 0;
            }

            return curves[curveIndex].Evaluate(normalizedTime);
        }

        /// <summary>
        /// Adds a key without bounds checks; keys outside 0..1 are removed later by PSanitizeKeys.
        /// </summary>
        public void Weight(float normalizedTime, float value, int curveIndex = 0)
        {
            curves[curveIndex].Add(new BezierFrame() {time = normalizedTime, value = value});
        }

        public void NotifyChange()
        {
            if (OnChange != null)
            {
                OnChange();
            }
        }

        /// <summary>
        /// Persists only for playback actors; live actors are left unsaved.
        /// </summary>
        public void Save()
        {
            if (FilteredActor.Actor.isPlayback)
            {
                FilteredActor.Save();
            }
        }

        /// <summary>
        /// With the default arguments the curve becomes flat 0, unlike the flat 1 used at
        /// construction.
        /// </summary>
        protected void ClearKeys(float startValue = 0, float endValue = 0, int curveIndex = 0)
        {
            curves[curveIndex].Clear();
            curves[curveIndex].Add(new BezierFrame() {time = 0, value = startValue});
            curves[curveIndex].Add(new BezierFrame() {time = 1, value = endValue});
        }

        /// <summary>
        /// Restores every curve to the flat-1 state the constructor creates.
        /// </summary>
        protected void ClearCurves()
        {
            for (int i = 0; i < CurveCount; i++)
            {
                ClearKeys(1, 1, i);
            }
        }

        /// <summary>
        /// Visits the chain in order and preprocesses only filters that are both preprocessable and
        /// dirty. It yields a frame at a time until each filter's Preprocessing clears, then marks
        /// it clean. A filter whose StartPreprocessing did nothing, as with a non-playback actor,
        /// is passed without waiting. Finally it saves, waits 0.1 s, clears the static flag and
        /// tells the actor all is done.
        /// </summary>
        System.Collections.IEnumerator RunPreprocessEnum()
        {
            CurrentlyPreprocessing = true;
            for (int i = 0; i < FilterCount; i++)
            {
                var filter = FilterAt(i);
                if (filter.IsPreprocessable)
                {
                    if (filter.Dirty)
                    {
                        filter.RunPreprocess();
                        while (filter.Preprocessing)
                        {
                            yield return null;
                        }

                        filter.Dirty = false;
                    }
                }
            }

            Save();
            yield return new WaitForSeconds(0.1f);
            CurrentlyPreprocessing = false;
            FilteredActor.PreprocessAllDone();
        }

        /// <summary>
        /// Any filter can start this; it processes the whole chain of its FilteredActor on the
        /// engine's coroutine runner.
        /// </summary>
        public void RunPreprocessAll()
        {
            StudioEngine.I.RunCoroutine(RunPreprocessEnum());
        }

        /// <summary>
        /// Prepares the actor before starting the replay; overrides must still set and clear
        /// Preprocessing or RunPreprocessEnum will wait forever.
        /// </summary>
        public virtual void RunPreprocess()
        {
            if (IsPreprocessable)
            {
                FilteredActor.PrepareForPreprocessing();
                StartPreprocessing();
            }
        }

        #endregion

        #region Life cycle

        public virtual void Awake()
        {
        }

        public void PRemove()
        {
            OnRemove();
        }

        protected virtual void OnRemove()
        {
        }

        /// <summary>
        /// Guards PStart so sanitizing and Start run once per instance.
        /// </summary>
        bool startExecuted;

        /// <summary>
        /// Loaded curves may not match CurveCount. Extras are trimmed from the end and missing ones
        /// are appended flat at 1, e.g. 3 saved with CurveCount 1 leaves one curve and shows "curve
        /// count 3=&gt;1".
        /// </summary>
        void SanitizeInstance()
        {
            if (CurveCount != curves.Count)
            {
                var previousCount = curves.Count;
                while (curves.Count > CurveCount)
                {
                    curves.RemoveAt(curves.Count - 1);
                }

                var currCount = curves.Count;
                for (int i = currCount; i < CurveCount; i++)
                {
                    curves.Add(new StudioCurve(UseWholeKeys, GetCurveColor(i)));
                    curves[i].Add(new BezierFrame() {time = 0, value = 1});
                    curves[i].Add(new BezierFrame() {time = 1, value = 1});
                }

                NotificationManager.I.ShowNotification(new NotificationOptions(
                    $"{Title} curve count {previousCount}=>{curves.Count}", 2f));
            }
        }

        /// <summary>
        /// The flag is set before Start, so a Start that throws is logged and never retried.
        /// </summary>
        public void PStart()
        {
            if (!startExecuted)
            {
                startExecuted = true;
                SanitizeInstance();

                try
                {
                    Start();
                }
                catch (Exception ex)
                {
                    Debug.LogError("Failed to start filter " + Title + "\n" + ex.Message + "\n" + ex.StackTrace);
                }
            }
        }

        public virtual void OnStartLoop()
        {
        }

        /// <summary>
        /// Removes keys whose time lies outside 0..1, deleting indexes from highest to lowest so
        /// earlier removals do not shift ones still pending. A curve left with no keys gets the
        /// flat-1 pair again.
        /// </summary>
        public void PSanitizeKeys()
        {
            Debug.LogWarning("Sanitizing curve keys");
            for (int i = 0; i < curves.Count; i++)
            {
                var badKeys = new List<int>();
                var totalIndex = 0;
                foreach (var key in curves[i].keys)
                {
                    if (key.time < 0 || key.time > 1)
                    {
                        badKeys.Add(totalIndex);
                    }

                    totalIndex++;
                }

                Debug.LogWarning($"Found {badKeys.Count} curve keys to remove");
                for (int e = badKeys.Count - 1; e >= 0; e--)
                {
                    curves[i].RemoveKey(badKeys[e]);
                }


                if (curves[i].length == 0)
                {
                    curves[i].Add(new BezierFrame() {time = 0, value = 1});
                    curves[i].Add(new BezierFrame() {time = 1, value = 1});
                }
            }
        }

        /// <summary>
        /// Widgets are hidden before the OnDestroy hook runs.
        /// </summary>
        public void PDestroy()
        {
            HideWidgets();
            OnDestroy();
        }

        protected virtual void OnDestroy()
        {
        }


        /// <summary>
        /// Records Time only; CurrentFrame keeps its value from the last PAfterFrame.
        /// </summary>
        public void PBeforeFrame(float time, int currentFrame)
        {
            Time = time;
        }

        /// <summary>
        /// Starts the filter lazily, so Start always precedes the first AfterFrame. Exceptions from
        /// AfterFrame are logged and not passed to the caller.
        /// </summary>
        public void PAfterFrame(float time, int currentFrame, Frame frame)
        {
            Time = time;
            CurrentFrame = currentFrame;

            if (!startExecuted)
            {
                PStart();
            }

            try
            {
                AfterFrame(Time, CurrentFrame, frame);
            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to execute after frame " + Title + "\n" + ex.Message + "\n" + ex.StackTrace);
            }
        }

        protected virtual void Start()
        {
        }

        public void PUpdate()
        {
            Update();
        }

        public void PUpdateAlways()
        {
            UpdateAlways();
        }

        /// <summary>
        /// The flag makes repeat calls no-ops. Widgets are created only for playback actors, though
        /// the flag is set for any actor.
        /// </summary>
        public void ShowWidgets()
        {
            if (!showingWidgets)
            {
                showingWidgets = true;
                if (FilteredActor.Actor.isPlayback)
                {
                    FilterWidgetInstantiator.InstantiateWidgetsForFilter(this);
                }
            }
        }

        public void HideWidgets()
        {
            if (showingWidgets)
            {
                showingWidgets = false;
                if (FilteredActor.Actor.isPlayback)
                {
                    FilterWidgetInstantiator.DestroyWidgetsForFilter(this);
                }
            }
        }

        protected virtual void Update()
        {
        }

        protected virtual void UpdateAlways()
        {
        }

        public void PLateUpdate()
        {
            LateUpdate();
        }

        protected virtual void LateUpdate()
        {
        }

        protected virtual void BeforeFrame(float normalizedTime, int currentFrame)
        {
        }

        protected virtual void AfterFrame(float time, int currentFrame, Frame frame)
        {
        }

        #endregion

        #region Preprocessing

        /// <summary>
        /// Rewinds, sets speed 100, plays with looping off, and waits for the playback's
        /// finish-loop event. For non-playback actors nothing happens and Preprocessing stays
        /// false.
        /// </summary>
        public virtual void StartPreprocessing()
        {
            if (FilteredActor.Actor.isPlayback)
            {
                Debug.Log("Start processing :" + FilteredActor.name + ": " + GetType().FullName);
                Preprocessing = true;
                RawPlayback.GoToS(0);
                RawPlayback.PlaybackSpeedS = 100;
                RawPlayback.PlayS();
                RawPlayback.LoopS = false;
                RawPlayback.OnFinishLoop += FinishPreprocessing;
            }
        }

        /// <summary>
        /// Unsubscribes first so this runs once per replay. Then it runs the end hook, restores the
        /// actor, saves for playback, and raises OnChange followed by OnPreprocessed.
        /// </summary>
        private void FinishPreprocessing()
        {
            Preprocessing = false;

            RawPlayback.OnFinishLoop -= FinishPreprocessing;
            EndProprocessing();
            FilteredActor.RestoreFromPreprocessing();
            if (FilteredActor.Actor.isPlayback)
            {
                FilteredActor.Save();
            }

            NotifyChange();
            OnPreprocessed?.Invoke();
            Debug.Log("Finished processing :" + FilteredActor.name + ": " + GetType().FullName);
        }

        public virtual void EndProprocessing()
        {
        }

        #endregion


        /// <summary>
        /// Together with the bool conversion below, lets code write if (filter) or !filter as a
        /// reference null test.
        /// </summary>
        public static bool operator !(Filter f)
        {
            return f == null;
        }

        public static implicit operator bool(Filter f)
        {
            return f != null;
        }

        #region Callbacks from the editor

        /// <summary>
        /// Exposed to the editor through Methods under the title "Reset"; resets every curve to
        /// flat 1 and raises OnChange.
        /// </summary>
        [FilterFunc(Title = "Reset")]
        public virtual bool ResetCurves()
        {
            ClearCurves();
            NotifyChange();
            return true;
        }

        public virtual void OnLiveActorReset()
        {
        }

        #endregion


        /// <summary>
        /// Raised at the end of FinishPreprocessing, after OnChange.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances")]
        public event OnFilterEvent OnPreprocessed;
    }
}
