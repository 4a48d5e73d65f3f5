/*
 * Works out when each foot of a captured actor is planted and moves the hips so that a planted
 * foot stays in place, then plays the result back from a per-frame hip cache. A preprocessing pass
 * calls AfterFrame for every frame. Each call moves three CogMotion tracks (left foot, right foot,
 * free body) against Monkey contact points, can write lock and unlock keys into curves 0 and 1,
 * and stores the frame's hip position in hipCache. StartPreprocessing must run first to size the
 * arrays and reset the hold state. EndProprocessing then smooths the cache and turns on cached
 * playback. With sensor locks on, a second path toggles a hold flag per foot from gyro changes on
 * sensors 3 and 8 and fills the diagnostic columns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalvorix.Smartsuit;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [System.Serializable]
    [FilterClass("Locomotion", true, 0, true, FilterGroup.ROOT_MOTION)]
    public partial class AutoWalkFilter : Filter
    {
        #region fields

        /// <summary>
        /// Copied into the static verbose flag on each WalkReset, so the latest reset decides
        /// logging for every instance.
        /// </summary>
        private bool VerboseDebug = false;
        /// <summary>
        /// When true, playback draws the stored left, right and body lines for the 100 frames
        /// either side of the current one.
        /// </summary>
        private bool Trajectories = false;
        /// <summary>
        /// When true, foot locks are read from curves 0 and 1, where a weight above 0.5 counts as
        /// locked, instead of being worked out each frame. EndProprocessing sets it after a key
        /// conversion.
        /// </summary>
        [StudioSerializable]
        public bool UseKeys;
        /// <summary>
        /// Half-width of the window that sample averages hip height over during cached playback; 0
        /// or less replays the cache unsmoothed.
        /// </summary>
        [FilterParam(Title = "Smooth Frames")]
        public int smoothFrames;
        /// <summary>
        /// Turns on the gyro-based hold toggling; it only takes effect on frames where the body
        /// model is not running.
        /// </summary>
        [FilterParam(Title = "Use Sensor Locks")]
        public bool useSensorLocks;
        /// <summary>
        /// Scales the per-frame pivot value stored for the column display (accel × 0.001 × mult).
        /// </summary>
        [FilterParam(Title = "Multiplier")]
        public float mult;
        /// <summary>
        /// The smoothed angular acceleration must be above this, and falling, for a frame to count
        /// as an impact.
        /// </summary>
        [FilterParam(Title = "AngularThresh")]
        public float athresh;
        /// <summary>
        /// Time to wait after a toggle before the same foot can toggle again; it drops by 0.01 per
        /// frame.
        /// </summary>
        [FilterParam(Title = "Impact cooldown")]
        public float impactcooldown;
        [FilterParam(Title = "Max Accel to Lock")]
        public float MaxAccelToLock;
        /// <summary>
        /// Lerp factor used to smooth each sensor's angular acceleration; 1 takes the raw change,
        /// values near 0 respond slowly.
        /// </summary>
        [FilterParam(Title = "AaccelSmooth")]
        public float accelSmoothValue;

        private static bool verbose = false;
        private float LockThresh = 0.1f;
        private float JumpThresh = 0.7f;
        private bool doConvertToKeys = false;
        /// <summary>
        /// Per-frame text built by Log and returned by GetDebugMessage.
        /// </summary>
        string[] eventlogs;
        /// <summary>
        /// False while preprocessing. Set by EndProprocessing, after which AfterFrame replays
        /// hipCache instead of running the simulation.
        /// </summary>
        bool useCache = false;
        /// <summary>
        /// A run of frames between two weighted frames. SmoothCache reads only inFrame and
        /// outFrame.
        /// </summary>
        struct SmoothRegion
        {
            public int inFrame;
            public int outFrame;
            public float drop;
        }

        /// <summary>
        /// Per-frame diagnostic arrays, allocated together in StartPreprocessing and filled only on
        /// the sensor path.
        /// </summary>
        private float[] leftweight;
        private float[] rightweight;
        private float[] torso;
        private float[] zjump;
        private float[] leftpivot;
        private float[] rightpivot;
        private bool[] lefthold;
        private bool[] righthold;

        /// <summary>
        /// Hold flags for each foot. The sensor path flips them on impacts and they start true on
        /// every pass; the previous-state flags keep the last frame's impact result for edge
        /// detection.
        /// </summary>
        private bool leftholdstate = true;
        private bool rightholdstate = true;
        private bool leftpreviousstate = true;
        private bool rightpreviousstate = true;

        private float leftholdcooldown = 0f;
        private float rightholdcooldown = 0f;

        /// <summary>
        /// Per-sensor smoothed angular change and its smoothed acceleration. They have 25 slots,
        /// but the loop uses at most 19.
        /// </summary>
        float[] angulars;
        float[] accels;

        /// <summary>
        /// Built from the hips in Start. StorePoints runs after each simulated frame and on reset,
        /// so HipPositionWithMask is measured against the previous frame's points.
        /// </summary>
        private Monkey monkey;
        private Transform hips;
        /// <summary>
        /// Last frame with a nonzero foot weight during preprocessing. Because it starts negative
        /// and must be above 0, no smoothing region can start at frame 0.
        /// </summary>
        private int lastLockedFrame;
        private Transform leftFootTransform;
        private Transform rightFootTransform;

        private float allleftlock;
        private float allrightlock;
        
        #endregion
        List<SmoothRegion> smoothRegions = new List<SmoothRegion>();
        /// <summary>
        /// Set on loop start or live reset and used up by the next simulated frame through
        /// WalkReset.
        /// </summary>
        bool doReset = false;

        /// <summary>
        /// Sets parameter defaults and creates the three motion tracks; Start only names them and
        /// gives them line buffers.
        /// </summary>
        public AutoWalkFilter()
        {
            smoothFrames = 4;
            mult = 1f;
            athresh = 0.1f;
            impactcooldown = 0.1f;
            MaxAccelToLock = 0.1f;
            accelSmoothValue = 0.2f;

            angulars = new float[25];
            accels = new float[25];

            leftfootmotion = (new CogMotion());
            rightfootmotion = (new CogMotion());
            unlockedmotion = (new CogMotion());
        }


        #region visuals/exposed_to_inspector

        /// <summary>
        /// Indices 0 and 1 are the keyed foot curves. Indices 2–5 name the diagnostic columns drawn
        /// by GetColumnHeight.
        /// </summary>
        public override string GetCurveName(int i)
        {
            if (i == 0)
                return "L";

            if (i == 1)
                return "R";
            if (i == 2)
                return "Torso";
            if (i == 3)
                return "Jump";

            if (i == 4)
                return "Left Leg";

            if (i == 5)
                return "Right Leg";

            return base.GetCurveName(i);
        }

        public override Color GetCurveColor(int i)
        {
            if (i == 0)
                return Colors.Filter.Walk_LeftFootTrack;

            if (i == 1)
                return Colors.Filter.Walk_RightFootTrack;

            return Color.white;
        }

        public override int CurveCount
        {
            get
            {
                return 6;
            }
        }

        public override bool UseWholeKeys
        {
            get
            {
                return true;
            }
        }

        public override bool IsPreprocessable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the lines logged at the current frame, or "no records" before any preprocessing
        /// has allocated the logs.
        /// </summary>
        public override string GetDebugMessage()
        {
            if (eventlogs != null && eventlogs.Length > CurrentFrame)
            {
                return eventlogs[CurrentFrame];
            }
            else
            {
                return "no records";
            }
        }

        public override bool UseFilling()
        {
            return true;
        }
        #endregion

        #region filter_func

        [FilterFunc(Title = "Reduce Keys")]
        public void ReduceKeys()
        {
            CleanKeys();
            NotifyChange();
            DirtyBrush();
        }

        /// <summary>
        /// Rebuilds the foot keys with a fresh conversion pass and returns false.
        /// </summary>
        public override bool ResetCurves()
        {
            ConvertToKeys();
            return false;
        }


        #endregion


        #region interface

        /// <summary>
        /// Clears curves 0 and 1 and sets doConvertToKeys before RunPreprocess. With UseKeys false,
        /// that pass works out the locks itself and writes a key at each lock change;
        /// EndProprocessing then sets UseKeys.
        /// </summary>
        public void ConvertToKeys()
        {
            doConvertToKeys = true;
            UseKeys = false;
            useCache = false;
            MarkDirty();
            ClearKeys(1f, 1f, 0);
            ClearKeys(1f, 1f, 1);
            RunPreprocess();
        }


        public override void StartPreprocessing()
        {
            // Reallocates only when the frame count changes, so a repeated pass over the same clip
            // overwrites the existing arrays.
            if (hipCache == null || hipCache.Length != TotalFrames)
            {
                hipCache = new Vector3[TotalFrames];
                eventlogs = new string[TotalFrames];
                leftweight = new float[hipCache.Length];
                rightweight = new float[hipCache.Length];
                torso = new float[hipCache.Length];
                zjump = new float[hipCache.Length];
                leftpivot = new float[hipCache.Length];
                rightpivot = new float[hipCache.Length];
                lefthold = new bool[hipCache.Length];
                righthold = new bool[hipCache.Length];
            }

            // Each pass starts with both feet held and a full cooldown before the first toggle can
            // happen.
            rightholdstate = true;
            leftholdstate = true;

            leftpreviousstate = true;
            rightpreviousstate = true;
            rightholdcooldown = impactcooldown;
            leftholdcooldown = impactcooldown;

            // Gives the first sensor frame a previous frame to subtract gyro values from.
            oldframe.sensors = new MCU[19];
            olderframe.sensors = new MCU[19];


            base.StartPreprocessing();
            lastLockedFrame = -10;
            useCache = false;
            smoothRegions.Clear();

            Debug.Log("Begin preprocess for autowalk");
        }


        public override void EndProprocessing()
        {
            if (doConvertToKeys)
            {
                UseKeys = true;
                Debug.Log("Keys Created");
            }
            doConvertToKeys = false;
            // Cached playback is on from here, whether or not keys were created.
            useCache = true;

            // Runs only after every frame is cached, because each region reads the frame just
            // after its outFrame.
            SmoothCache();

            Debug.Log("End preprocess " + UseKeys);
        }


        public void CleanKeys()
        {
            // Clean tolerance scales inversely with Duration.
            float epsilon = 1f / Duration * 0.08f; ;
            FilterTools.Clean(curves[0], epsilon); // 0.08 to have 12.5 fps
            FilterTools.Clean(curves[1], epsilon);
        }


        /// <summary>
        /// For each region, takes the height step from outFrame to the next frame and adds a linear
        /// ramp, from 0 at inFrame to the full step at outFrame. Example: in 10, out 20, frame 21
        /// is 0.05 higher; frame 15 rises 0.025 and frame 20 rises 0.05, so it now matches frame
        /// 21. The list is cleared afterwards so a region is not applied twice.
        /// </summary>
        public void SmoothCache()
        {
            foreach (var region in smoothRegions)
            {

                var drop = hipCache[region.outFrame + 1].y - hipCache[region.outFrame].y;

                for (int i = region.inFrame; i < region.outFrame + 1; i++)
                {
                    hipCache[i].y += Mathf.InverseLerp(region.inFrame, region.outFrame, i) * drop;
                }
            }

            smoothRegions.Clear();
        }

        /// <summary>
        /// Empty messages are dropped, which lets ValidateAgainst results be passed in unchecked.
        /// Others go to the current frame's log entry and, if verbose, to the console.
        /// </summary>
        void Log(string message)
        {

            if (message == string.Empty) return;

            if (verbose)
                Debug.Log(message);

            if (eventlogs != null && CurrentFrame < eventlogs.Length)
            {
                eventlogs[CurrentFrame] += message + "\n";
            }
        }

        /// <summary>
        /// Returns the cached hip position with its height averaged over a window, while x and z
        /// come from the unsmoothed frame. Indices outside the clip are clamped, so frames near the
        /// ends repeat the end frame.
        /// </summary>
        Vector3 sample(int index, int feather)
        {
            if (feather < 1)
                return hipCache[Mathf.Clamp(index, 0, hipCache.Length - 1)];

            Vector3 v = Vector3.zero;
            for (int i = 0; i < feather * 2; i++)
            {
                v += hipCache[Mathf.Clamp(index - feather + i, 0, hipCache.Length - 1)];
            }
            // Dividing the sum of 2 × feather samples by feather and then by 2 gives their mean.
            // For example, feather 4 averages frames index−4 through index+3.
            v = (v / (float)feather) / 2f;

            int j = Mathf.Min(index, hipCache.Length - 1);
            if (j < 0) j = 0;

            // If a cached height is NaN, the unsmoothed position is returned instead.
            if (!float.IsNaN(v.y))
            {
                return new Vector3(
                hipCache[j].x,
                v.y,
                hipCache[j].z
                );
            }
            Debug.Log("Nan Issue in autowalk");
            return hipCache[j];
        }

        #endregion

        /// <summary>
        /// Passes the value to Weight for the curve at the current normalized time. Notification
        /// and logging happen only outside preprocessing, so a conversion pass writes keys quietly.
        /// </summary>
        void SetKey(int curve, int value, bool notifyChange = true)
        {
            Weight(NormalizedTime, value, curve);


            if (!Preprocessing)
            {
                if (notifyChange) NotifyChange();
                if (verbose) Debug.Log("Set key " + curve + " value: " + value);
            }
        }

        /// <summary>
        /// The foot helpers write 1 (locked) or 0 (free) to curve 0 for the left foot or curve 1
        /// for the right.
        /// </summary>
        public void LeftFootDown()
        {
            if (verbose) Debug.Log("<color=cyan>LeftFootDown</color>");
            SetKey(0, 1);
        }
        public void RightFootDown()
        {
            if (verbose) Debug.Log("<color=cyan>RightFootDown</color>");
            SetKey(1, 1);
        }

        public void LeftFootUp()
        {
            if (verbose) Debug.Log("<color=cyan>LeftFootUp</color>");
            SetKey(0, 0);
        }
        public void RightFootUp()
        {
            if (verbose) Debug.Log("<color=cyan>RightFootUp</color>");
            SetKey(1, 0);
        }


        /// <summary>
        /// Finds the hips and feet, snapshots Monkey points and sizes the line buffers.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            lastLockedFrame = -100;

            if (!hips)
            {
                hips = FilteredActor.Actor.Bone(HumanBodyBones.Hips);
            }

            monkey = new Monkey(hips);
            monkey.StorePoints();

            hipPosition = hips.position;

            leftFootTransform = FilteredActor.Actor.Bone(HumanBodyBones.LeftFoot);
            rightFootTransform = FilteredActor.Actor.Bone(HumanBodyBones.RightFoot);

            // Line buffers get the recording's frame count, or zero when not playing back a
            // recording.
            float duration = 0f;

            if (FilteredActor.Actor.isPlayback && RawPlayback.currentRecording != null)
                duration = RawPlayback.currentRecording.FramesCount;

            leftfootmotion.name = "LeftFoot";
            rightfootmotion.name = "RightFoot";
            unlockedmotion.name = "BodyMotion";

            leftfootmotion.line = new LineBuffer((int)duration, Color.red);
            rightfootmotion.line = new LineBuffer((int)duration, Color.green);
            unlockedmotion.line = new LineBuffer((int)duration, Color.yellow);

            // A recorded actor with no keys gets them built at start; a live actor keeps working
            // out locks every frame.
            if (!UseKeys && !FilteredActor.Actor.isLive)
            {
                ConvertToKeys();
            }

        }

        public override void OnStartLoop()
        {
            base.OnStartLoop();
            doReset = true;
        }

        public override void OnLiveActorReset()
        {
            Debug.Log(FilteredActor.name + "Locomotion OnLiveActorReset" + CurrentFrame);
            doReset = true;
        }

        /// <summary>
        /// Re-anchors all three tracks at the current center of gravity and re-stores hip and
        /// contact points, so motion from before a loop restart or live reset does not carry over.
        /// </summary>
        private void WalkReset()
        {
            this.hipPosition = hips.position;

            this.cogPosition = FilteredActor.Actor.CenterOfGravity();
            leftfootmotion.Reset(this.cogPosition);
            rightfootmotion.Reset(this.cogPosition);
            unlockedmotion.Reset(this.cogPosition);
            monkey.StorePoints();

            verbose = VerboseDebug;

            doReset = false;
        }


        /// <summary>
        /// Returns the normalized time from `time` to the next key with value 0, which is how long
        /// the current lock still has to run. It returns 1 when there are fewer than two keys, when
        /// no key is before `time`, or when that key is among the last two. It returns 0 when the
        /// key before `time` is itself 0.
        /// </summary>
        float TimeToNextKeyChanged(int curve, float time)
        {
            var keys = curves[curve].keys;
            if (keys.Count == 0) return 1;
            if (keys.Count == 1) return 1;

            for (int i = keys.Count - 1; i >= 0; i--)
            {
                var key = keys[i];

                if (key.time < time)
                {
                    if (i < keys.Count - 2)
                    {
                        if (keys[i].value == 0) return 0;
                        for (int j = i + 1; j < keys.Count; j++)
                        {
                            if (keys[j].value == 0)
                            {
                                return keys[j].time - time;
                            }
                        }
                    }
                    else return 1;
                }
            }

            return 1;
        }


        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {


            // Sensor path: only during preprocessing, with sensor locks enabled and the body model
            // not running.
            if (!frame.isRunningBodyModel && Preprocessing && useSensorLocks)
            {


                leftlock = frame.sensors[3].magnetometer;
                rightlock = frame.sensors[8].magnetometer;

                allleftlock = minvalue(frame.sensors[3].magnetometer);
                allrightlock = minvalue(frame.sensors[8].magnetometer);


                // How far the foot sensor's acceleration is from one unit straight up.
                leftweight[currentFrame] = (frame.sensors[3].UnityAcceleration - Vector3.up).magnitude;
                rightweight[currentFrame] = (frame.sensors[8].UnityAcceleration - Vector3.up).magnitude;

                float td = 1f;
                float ta = 1f;

                float[] values = new float[19];
                for (int i = 0; i < Mathf.Min(19, frame.Size); i++)
                {
                    float ang = (frame.sensors[3].UnityAcceleration - Vector3.up).magnitude;

                    Vector3 vec = frame.sensors[i].magnetometer;
                    float val = vec.y * vec.x;
                    float vv = frame.sensors[i].gyro.magnitude;
                    float rollFPS = 1f;

                    // Gyro change since the previous frame, divided by 0.01 as if frames are 0.01
                    // apart (the same step the cooldown uses).
                    vv = Mathf.Abs(((frame.sensors[i].gyro - oldframe.sensors[i].gyro) / 0.01f * rollFPS).magnitude);
                    float an = vv;
                    float memory = angulars[i];
                    // angulars is a slow running average of that change. accel is a smoothed
                    // difference between successive averages, and difference tells whether accel
                    // is rising or falling.
                    angulars[i] = Mathf.Lerp(angulars[i], an, 0.025f * 1f);

                    float accel = Mathf.Lerp(accels[i], angulars[i] - memory, accelSmoothValue);
                    float difference = accel - accels[i];
                    accels[i] = accel;

                    // vv is reused here as the scaled value shown in the pivot columns.
                    vv = (accels[i] * 0.001f) * mult;

                    // An impact is a smoothed acceleration above athresh that has started to fall.
                    bool accelerationIn = (accels[i] > athresh) && (difference < 0);
                    bool isAboveThresholdPitch = (ang < MaxAccelToLock);

                    // Product of the magnetometer z values of sensors 0–10, 14 and 15, stored as
                    // the Jump column.
                    if ((i < 11) || (i == 14) || (i == 15))
                    {
                        ta *= vec.z;
                    }
                    values[i] = val;

                    // Product of the magnetometer z values of sensors 0, 5, 9 and 10, stored as
                    // the Torso column.
                    if (i == 0 || i == 5 || i == 9 || i == 10)
                        td *= vec.z;

                    // Sensor 3 drives the left hold flag. It flips only on the first frame of an
                    // impact and only after the cooldown has gone below zero. At 0.01 per frame,
                    // an impactcooldown of 0.1 blocks another flip for about ten frames.
                    if (i == 3)
                    {
                        if (leftholdcooldown < 0f)
                        {
                            if (accelerationIn)
                            {
                                if (accelerationIn != leftpreviousstate)
                                {
                                    leftholdcooldown = impactcooldown;
                                    leftholdstate = !leftholdstate;
                                }
                            }
                        }

                        leftpivot[currentFrame] = vv;
                        lefthold[currentFrame] = leftholdstate;
                        leftholdcooldown -= 0.01f * rollFPS;

                        leftpreviousstate = accelerationIn;

                    }

                    // Sensor 8 drives the right hold flag with the same edge and cooldown rules.
                    if (i == 8)
                    {
                        if (rightholdcooldown < 0f)
                        {
                            if (accelerationIn)
                            {
                                if (accelerationIn != rightpreviousstate)
                                {
                                    rightholdcooldown = impactcooldown;
                                    rightholdstate = !rightholdstate;
                                }
                            }
                        }

                        rightpivot[currentFrame] = vv;
                        righthold[currentFrame] = rightholdstate;
                        rightholdcooldown -= 0.01f * rollFPS;
                        rightpreviousstate = accelerationIn;

                    }
                }

                torso[currentFrame] = td;
                zjump[currentFrame] = ta;

                // Keeps this frame so the next frame can difference its gyro values.
                olderframe = oldframe;
                oldframe = frame;
            }


            // After preprocessing, playback just places the hips from the cache and skips the
            // simulation.
            if (!Preprocessing && useCache)
            {
                if (smoothFrames > 0)
                {
                    hips.position = sample(currentFrame, smoothFrames);
                }
                else
                {

                    hips.position = hipCache[currentFrame];

                }
                return;
            }



            if (monkey != null)
            {

                if (currentFrame == 0 || doReset)
                {
                    WalkReset();
                }

                // Offset between the center of gravity and the hips. The hips go back to the
                // stored position before the masked measurements, so each foot's velocity is
                // measured from the same start.
                var actorDistance = FilteredActor.Actor.CenterOfGravity() - hips.position;

                hips.position = hipPosition;
                bool leftOnTop = false;

                leftfootmotion.UpdateVelocity(hipPosition - monkey.HipPositionWithMask(new string[] { "Left" }, leftOnTop) + actorDistance);
                rightfootmotion.UpdateVelocity(hipPosition - monkey.HipPositionWithMask(new string[] { "Right" }, leftOnTop) + actorDistance);

                // The body track counts as locked while either foot is.
                unlockedmotion.locked = leftfootmotion.locked || rightfootmotion.locked;


                // During a conversion pass, locks are never read from keys, even if UseKeys is
                // set.
                if ((!Preprocessing || !doConvertToKeys) && UseKeys)
                {
                    leftfootmotion.locked = (Weight(NormalizedTime, 0) > 0.5f);
                    rightfootmotion.locked = (Weight(NormalizedTime, 1) > 0.5f);
                }
                else
                {
                    // Lets each foot track check itself against the body track and logs the
                    // result. With sensor locks, the earlier lock states are restored, and the
                    // hold flags set them further down.
                    bool left = leftfootmotion.locked;
                    bool right = rightfootmotion.locked;
                    leftfootmotion.ValidateAgainst(ref unlockedmotion, currentFrame);
                    rightfootmotion.ValidateAgainst(ref unlockedmotion, currentFrame);
                    Log(leftfootmotion.msg);
                    Log(rightfootmotion.msg);

                    if (!frame.isRunningBodyModel && useSensorLocks)
                    {
                        leftfootmotion.locked = left;
                        rightfootmotion.locked = right;
                    }
                }

                // Fade goes from 0 to 1 as the remaining lock time grows to 0.1 / Duration in
                // normalized time.
                leftfootmotion.fade = Mathf.Clamp01(TimeToNextKeyChanged(0, NormalizedTime) * Duration * 10f);
                rightfootmotion.fade = Mathf.Clamp01(TimeToNextKeyChanged(1, NormalizedTime) * Duration * 10f);


                bool leftAccurate = leftfootmotion.locked;
                bool rightAccurate = rightfootmotion.locked;
                float totalWeight = leftfootmotion.W + rightfootmotion.W;

                if (totalWeight > 0)
                {
                    // Weighted mix of the foot targets. Example: left W 1, right W 0 gives exactly
                    // the left foot's next point.
                    Vector3 mixpoint = (leftfootmotion.nextPoint * leftfootmotion.W + rightfootmotion.nextPoint * rightfootmotion.W) / totalWeight;
                    this.cogPosition = mixpoint;

                    unlockedmotion.UpdateVelocity(cogPosition);
                }
                else
                {
                    // With no weight, the body moves freely, but only when live or when the
                    // recording slider is not being dragged; otherwise it stays at its last point.
                    if (this.FilteredActor.Actor.isLive || !RecordingSlider.I.IsDown)
                    {
                        unlockedmotion.Step();
                    }
                    this.cogPosition = unlockedmotion.nextPoint;
                }

                // The actor offset is applied again so the hips land relative to the mixed point.
                hips.position = this.cogPosition - actorDistance;

                int F = currentFrame - 100;
                int G = currentFrame + 100;
                if (this.FilteredActor.Actor.isPlayback)
                {
                    // Line points are indexed by frame number, within buffers sized in Start to
                    // the recording's frame count.
                    leftfootmotion.line.points[currentFrame] = leftfootmotion.nextPoint;
                    rightfootmotion.line.points[currentFrame] = rightfootmotion.nextPoint;
                    unlockedmotion.line.points[currentFrame] = unlockedmotion.nextPoint;

                    if (Trajectories)
                    {
                        leftfootmotion.line.Draw(F, G);
                        rightfootmotion.line.Draw(F, G);
                        unlockedmotion.line.Draw(F, G);
                    }

                }

                // Lock rules below apply only while locks are being worked out, not when they come
                // from keys.
                if (doConvertToKeys || !UseKeys)
                {


                    if (!frame.isRunningBodyModel && useSensorLocks)
                    {
                        leftfootmotion.locked = leftholdstate;
                        rightfootmotion.locked = rightholdstate;

                    }
                    else
                    {
                        // While both feet are free and the body is moving down, a foot whose
                        // target is above the body's point locks as a landing.
                        if (!leftfootmotion.locked && !rightfootmotion.locked &&
                            unlockedmotion.velocity.y < 0)
                        {

                            float lvel = leftfootmotion.velocity.magnitude;
                            float rvel = rightfootmotion.velocity.magnitude;

                            if (leftfootmotion.nextPoint.y > unlockedmotion.nextPoint.y)
                            {
                                Log("Left foot locked landing " + currentFrame);

                                leftfootmotion.TrySetLock(true);

                            }

                            if (rightfootmotion.nextPoint.y > unlockedmotion.nextPoint.y)
                            {
                                Log("Right foot locked landing " + currentFrame);

                                rightfootmotion.TrySetLock(true);
                            }
                        }

                        // A foot whose transform is below y = 0 locks.
                        if (!leftfootmotion.locked)
                        {
                            if (leftFootTransform.position.y < 0f)
                            {
                                leftfootmotion.TrySetLock(true);
                                Log("Left Foot penetrate floor");
                            }
                        }



                        if (!rightfootmotion.locked)
                        {

                            if (rightFootTransform.position.y < 0f)
                            {
                                rightfootmotion.TrySetLock(true);
                                Log("Right Foot penetrate floor");
                            }
                        }

                        // A foot track that LimpSlowed reports for the foot's position also locks.
                        if (rightfootmotion.LimpSlowed(rightFootTransform.position))
                        {
                            rightfootmotion.TrySetLock(true);
                            Log("<color=blue>R slow</color>");

                        }

                        if (leftfootmotion.LimpSlowed(leftFootTransform.position))
                        {
                            leftfootmotion.TrySetLock(true);
                            Log("<color=blue>L slow</color>");

                        }

                        // If both feet are locked but their targets are more than 0.05 apart, the
                        // foot whose target is lower is released.
                        if (rightfootmotion.locked && leftfootmotion.locked)
                        {
                            if (Vector3.Distance(leftfootmotion.nextPoint, rightfootmotion.nextPoint) > 0.05f)
                            {
                                if (leftfootmotion.nextPoint.y < rightfootmotion.nextPoint.y)
                                {
                                    leftfootmotion.locked = false;
                                    Log("Breaks left foot from double lock");
                                }
                                else
                                {
                                    rightfootmotion.locked = false;
                                    Log("Breaks Right foot from double lock");
                                }
                            }
                        }
                    }
                }

                monkey.StorePoints();

                if (Preprocessing)
                {
                    // A key is written only when a foot's lock state has changed, which keeps the
                    // curves sparse.
                    if (doConvertToKeys)
                    {
                        if (leftfootmotion.DidChangeState())
                        {
                            if (leftfootmotion.locked)
                                LeftFootDown();
                            else
                                LeftFootUp();
                        }

                        if (rightfootmotion.DidChangeState())
                        {
                            if (rightfootmotion.locked)
                                RightFootDown();
                            else
                                RightFootUp();
                        }
                    }

                    if (hipCache == null)
                    {
                        Debug.Log("HipCache not set " + currentFrame);
                    }
                    hipCache[currentFrame] = hips.position;

                    if (totalWeight > 0)
                    {
                        // When a weighted frame follows a gap after the last weighted frame, the
                        // gap from that frame to the one before this one is recorded. Example:
                        // weighted at 40, then again at 50, gives region 40–49.
                        if (lastLockedFrame > 0 && currentFrame > 0)
                        {
                            if (lastLockedFrame != currentFrame - 1 && lastLockedFrame < currentFrame)
                            {
                                SmoothRegion region = new SmoothRegion();
                                region.inFrame = Mathf.Max(lastLockedFrame, 0);
                                region.outFrame = Mathf.Min(currentFrame - 1, TotalFrames - 1);

                                region.drop = hipCache[region.outFrame].y - hipCache[region.inFrame].y;
                                smoothRegions.Add(region);
                            }
                        }
                        lastLockedFrame = currentFrame;
                    }
                }
            }
            else
            {
                Debug.Log("Filter not initialized");
            }
        }


        #region gizmos


        Vector3 Floored(Vector3 vec)
        {
            return new Vector3(vec.x, 0.001f, vec.z);
        }


        /// <summary>
        /// Point 0.075 along the foot's down axis, projected onto the floor.
        /// </summary>
        Vector3 FootPoint(Transform foot)
        {
            return Floored(foot.position + foot.up * (-0.075f));
        }

        /// <summary>
        /// Columns 0 and 1 show pivot values raised by 0.1 with a minimum of 0.1, 2 and 3 show the
        /// magnetometer products, 4 shows left weight and other indices right weight, each × 0.9.
        /// It returns 0 before the first preprocessing pass.
        /// </summary>
        public override float GetColumnHeight(uint index, float relativeColumn)
        {
            if (leftweight != null)
            {
                if (index == 2)
                    return torso[GetFrameByRelativeTime(relativeColumn)];

                if (index == 3)
                    return zjump[GetFrameByRelativeTime(relativeColumn)];

                if (index == 0)
                    return Mathf.Max(leftpivot[GetFrameByRelativeTime(relativeColumn)] + 0.1f, 0.1f);

                if (index == 1)
                    return Mathf.Max(rightpivot[GetFrameByRelativeTime(relativeColumn)] + 0.1f, 0.1f);

                if (index == 4)
                    return leftweight[GetFrameByRelativeTime(relativeColumn)] * 0.9f;
                else
                    return rightweight[GetFrameByRelativeTime(relativeColumn)] * 0.9f;
            }
            else
                return 0f;
        }

        /// <summary>
        /// Foot columns turn half-transparent red on frames where that foot's hold flag was set.
        /// </summary>
        public override Color32 GetColumnColor(uint index, float relativeColumn)
        {
            if (lefthold != null && righthold != null)
            {
                if (index == 0 && lefthold[GetFrameByRelativeTime(relativeColumn)])
                    return new Color(1, 0, 0, 0.5f);

                if (index == 1 && righthold[GetFrameByRelativeTime(relativeColumn)])
                    return new Color(1, 0, 0, 0.5f);
            }
            return new Color(1, 1, 1, 0.5f);
        }


        public override bool HasGizmo
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Product of the three components.
        /// </summary>
        float minvalue(Vector3 v)
        {
            return v.z * v.y * v.x;
        }

        /// <summary>
        /// Draws a marker under each foot's lowest contact point. Its opacity follows the foot's
        /// curve weight, clamped to 0.25–1 so a free foot stays visible.
        /// </summary>
        public void DrawGizmo()
        {


            Quaternion rot = Quaternion.LookRotation(Vector3.down, Vector3.forward);
            Vector3 size = Vector3.one * 0.35f;

            Vector3 left = monkey.LowestContactPointContaining("Left");
            Vector3 right = monkey.LowestContactPointContaining("Right");

            GizmoDrawer.DrawGizmo("LeftFoot", Floored(left), rot, size, Colors.Alpha(GetCurveColor(0), Mathf.Clamp(Weight(NormalizedTime, 0), 0.25f, 1f)));
            GizmoDrawer.DrawGizmo("RightFoot", Floored(right), rot, size, Colors.Alpha(GetCurveColor(1), Mathf.Clamp(Weight(NormalizedTime, 1), 0.25f, 1f)));
        }


        protected override void Update()
        {
            if (!ShowGizmo)
            {
                return;
            }

            if (ShowGizmo && useCache)
            {
                // Draws the smoothed hip path for the 200 frames either side of the current one;
                // the ends of the clip are clamped by sample.
                Vector3[] cache = new Vector3[400];

                for (int i = 0; i < cache.Length; i++)
                {
                    var index = CurrentFrame - cache.Length / 2 + i;
                    var sampled = sample(index, smoothFrames);
                    cache[i] = sampled;
                }

                var color = FilteredActor.Actor.dimensions.ProfileColor;
                LineDrawer.DrawLine(cache, color, LineDrawer.LineType.Trajectory);
            }

            if (!Preprocessing && active && FilteredActor.Actor.actorVisible)
            {
                DrawGizmo();
            }
        }
        #endregion
        internal const float gravityconstant = 0.0005f;
    }
}
