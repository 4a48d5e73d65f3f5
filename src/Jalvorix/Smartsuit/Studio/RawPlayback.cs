/*
 * Plays a loaded recording back through each suit actor, one component per actor, and keeps every
 * instance in step. Instances register in a static list in Awake and leave it in OnDestroy. The
 * static methods and properties act on that list, and several read only its first entry. The
 * recording, its meta file and the optional region are static, so all instances share them. Each
 * Update advances the time by frame time times speed, maps it to a frame index of this actor's
 * track, and sends every frame between the last one sent and the new one to the receiver.
 * TriggerFinishLoop lets the end of a pass wait until every live actor has finished. Start must
 * set the actor before GoTo or Update run, because both read it.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Networking.Studio;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [StudioGenericComponent]
    public partial class RawPlayback : MemoryBehavior
    {
        /// <summary>
        /// Every instance is added in Awake and removed in OnDestroy; StartTime, EndTime,
        /// PlaybackSpeedS, PlayingS and the LoopS getter index entry 0, so they need at least one
        /// instance.
        /// </summary>
        public static List<RawPlayback> playbacks = new List<RawPlayback>();
        public BoolReference isRecording;
        public RecInfoReference activeRecording;
        SmartsuitStudioActor actor;
        /// <summary>
        /// Set when this instance reaches the end of a pass; TriggerFinishLoop clears it for all
        /// instances once every live actor has finished and OnFinishLoop has a subscriber.
        /// </summary>
        bool finishedLoop = false;



        public static event PlaybackEvent OnFinishLoop;
        public delegate void PlaybackEvent();
        /// <summary>
        /// Optional sub-range that narrows StartTime and EndTime and sets where Stop rewinds to;
        /// LoadPlayback resets it to null.
        /// </summary>
        public static Jalvorix.Studio.RecRegion region;
        public static RecInfo currentRecording = null;
        /// <summary>
        /// Time in seconds on the recording's timeline; f is the frame index that GetFrameByTime
        /// gives for it.
        /// </summary>
        float t = 0;
        int f = 0;
        public FloatReference playbackSpeed;
        public bool playing = false;
        public bool loop = true;
        /// <summary>
        /// Index of the last frame sent to the receiver. Setting it to f - 1 after a seek makes the
        /// next step send frame f again.
        /// </summary>
        int lastFrame = -1;

        public float CurrentTime
        {
            get
            {
                return t;
            }
        }

        /// <summary>
        /// Uses the first active instance, e.g. t = 5 in a recording of 20 s gives 0.25; it returns
        /// 0 when nothing is loaded or no instance is active.
        /// </summary>
        public static float S_CurrentTimeProgress
        {
            get
            {
                if (currentRecording == null)
                    return 0;

                foreach (var rp in playbacks)
                {
                    if (rp.gameObject.activeSelf == true)
                    {
                        return rp.CurrentTime / currentRecording.Duration;
                    }
                }

                return 0;
            }
        }

        public static float S_CurrentTime
        {
            get
            {
                foreach (var rp in playbacks)
                {
                    if (rp.gameObject.activeSelf == true)
                    {
                        return rp.CurrentTime;
                    }
                }

                return 0;
            }
        }

        public static float S_CurrentFrame
        {
            get
            {
                foreach (var rp in playbacks)
                {
                    if (rp.gameObject.activeSelf == true)
                    {
                        return rp.CurrentFrame;
                    }
                }

                return 0;
            }
        }
        public int CurrentFrame
        {
            get
            {
                return f;
            }
        }

        public static bool hasData
        {
            get
            {
                return currentRecording != null;
            }
        }

        /// <summary>
        /// Finds this actor's track by its HubID without creating one, so it is null when the
        /// recording holds no data for that suit. It dereferences currentRecording, so callers
        /// check that first.
        /// </summary>
        public SSRInfo Info
        {
            get
            {
                return currentRecording.GetInfo(actor.HubID, false);
            }
        }

        void Awake()
        {
            playbacks.Add(this);
        }

        void OnDestroy()
        {
            playbacks.Remove(this);
        }

        void Start()
        {
            actor = GetComponent<SmartsuitStudioActor>();
        }

        /// <summary>
        /// relTime is a fraction of the whole duration, e.g. 0.5 of 20 s sets t = 10. No frame is
        /// sent here; the next playing Update steps to the new time.
        /// </summary>
        public void SetTime(float relTime)
        {
            if (currentRecording != null)
            {
                t = currentRecording.Duration * relTime;
            }
        }

        [StudioGenericMethod]
        public static void PlayS()
        {
            foreach (var pb in playbacks)
            {
                pb.Play();
            }
        }

        /// <summary>
        /// If the loaded recording is the one still being recorded, the call rewinds through Stop
        /// instead of playing.
        /// </summary>
        public void Play(SkeletonTarget skeletonTarget = SkeletonTarget.DEFAULT)
        {
            if (isRecording.Value && currentRecording == activeRecording.Value)
            {
                Stop();
                return;
            }

            playing = true;
        }
        [StudioGenericMethod]
        public static void PauseS()
        {
            foreach (var pb in playbacks)
            {
                pb.Pause();
            }
        }

        void Pause()
        {
            playing = false;
        }

        [StudioGenericMethod]
        public static void StopS()
        {
            foreach (var pb in playbacks)
            {
                pb.Stop();
            }

        }

        /// <summary>
        /// Rewinds to the region start, or to 0 without a region. GoTo clamps this to the zoomed
        /// start and sends that frame, so the pose shows the start even while paused.
        /// </summary>
        public void Stop()
        {
            playing = false;
            if (region != null)
            {
                GoTo(region.StartTime);
            }
            else
            {
                GoTo(0);
            }


            if (currentRecording != null && Info != null)
            {
                Debug.Log("Centering3: " + Info.HipStartPosition.x + ", " + Info.HipStartPosition.y + ", " + Info.HipStartPosition.z);
            }

            JalvorixEditor.CameraNavigation.I.JumpFocus();
        }

        public static event PlaybackEvent OnFileLoaded;

        public static event PlaybackEvent OnFileUnload;

        public static event PlaybackEvent OnStartLoop;

        /// <summary>
        /// Rejects null with false. Rejects a recording of zero duration with an alert and false.
        /// currentRecording must be set before LoadPlaybackInternal runs because Info reads it.
        /// OnFileLoaded fires before each instance seeks to 0 and sends its first frame.
        /// </summary>
        public static bool LoadPlayback(RecInfo sdf, bool updateActors = true)
        {
            if (sdf == null)
                return false;

            if (sdf.Duration > 0)
            {
                RawPlayback.currentRecording = sdf;
                RawPlayback.region = null;
                // Reads ssrInfo[0], so a recording with a positive duration must have at least one
                // suit track.
                Debug.LogError("Recording loading: " + RawPlayback.currentRecording.version + ", " + RawPlayback.currentRecording.FramesCount + ", " + RawPlayback.currentRecording.Duration + ", " + RawPlayback.currentRecording.ssrInfo[0].rawData.Count);

                foreach (var rawPlayback in playbacks)
                {
                    rawPlayback.LoadPlaybackInternal(sdf, updateActors);
                }

                currentMetaFile = StoreWarehouse.Get<StoreRecMetaFile>().Load(sdf.fullpath + ".meta");
                currentMetaFile.SanitizeFilterKeys();

                Debug.Log("Meta file loaded.");

                Debug.Log("Will file loaded");

                OnFileLoaded?.Invoke();
                foreach (var rawPlayback in playbacks)
                {
                    rawPlayback.GoTo(0);
                }

                return true;
            }
            else
            {
                NotificationManager.I.ShowNotification(new NotificationOptions("Recording has no recorded data.", 4, false, null, NotificationType.ALERT, false));
                return false;
            }
        }

        /// <summary>
        /// Reads the static StartTime just after region was cleared, so t starts at the first
        /// instance's zoomed start. The frame comes from the first suit's timeline, not from this
        /// actor's Info.
        /// </summary>
        void LoadPlaybackInternal(RecInfo sdf, bool updateActors)
        {
            if (Info != null)
            {
                Debug.Log("Centering: " + Info.HipStartPosition.x + ", " + Info.HipStartPosition.y + ", " + Info.HipStartPosition.z);
            }


            JalvorixEditor.CameraNavigation.I.JumpFocus();

            t = StartTime;
            f = sdf.ssrInfo[0].GetFrameByTime(t);

            lastFrame = f - 1;
        }

        public static Jalvorix.Studio.RecMetaFile currentMetaFile;

        [StudioGenericMethod]
        public static void UnloadPlayback()
        {
            foreach (var pb in playbacks)
            {
                pb.Stop();
            }

            currentMetaFile = null;
            currentRecording = null;

            if (OnFileUnload != null)
                OnFileUnload();
        }

        public static void GoToS(float t)
        {
            foreach (var playback in playbacks)
            {
                playback.GoTo(t);
            }
        }

        /// <summary>
        /// Does nothing while the actor is not alive. The time is clamped to the zoomed range, e.g.
        /// -1 with a zoomed start of 0 becomes 0. The frame is then sent at once, so a seek updates
        /// the pose even when playback is stopped.
        /// </summary>
        public void GoTo(float t)
        {
            if (actor.actorAlive)
            {
                if (t < ZoomedStartTime)
                {
                    t = ZoomedStartTime;
                }
                else if (t > ZoomedEndTime)
                {
                    t = ZoomedEndTime;
                }

                this.t = t;
                f = Info.GetFrameByTime(t);
                lastFrame = f - 1;
                PushData(f);

                if (Info.HasT(f))
                {
                    if (actor.isPlayback)
                    { 
                        Debug.Log("Tposing....");
                    }
                }
            }
        }

        [StudioGenericMethod]
        public static void EnableLoop()
        {
            LoopS = true;
        }

        [StudioGenericMethod]
        public static void DisableLoop()
        {
            LoopS = false;
        }

        /// <summary>
        /// Takes the later of the region start and the zoomed start, e.g. region 2–8 with zoom 3–10
        /// gives 3; EndTime takes the earlier end, giving 8.
        /// </summary>
        public static float StartTime
        {
            get
            {
                if (region == null)
                {
                    return RawPlayback.playbacks[0].ZoomedStartTime;
                }
                return Mathf.Max(region.StartTime, RawPlayback.playbacks[0].ZoomedStartTime);
            }
        }

        public static float EndTime
        {
            get
            {
                if (region == null)
                {
                    return RawPlayback.playbacks[0].ZoomedEndTime;
                }
                return Mathf.Min(region.EndTime, RawPlayback.playbacks[0].ZoomedEndTime);
            }
        }

        public static bool HasRecording
        {
            get
            {
                return currentRecording != null;
            }
        }

        /// <summary>
        /// Update multiplies the frame time by this value; the property reads and writes only the
        /// first instance's reference.
        /// </summary>
        public static float PlaybackSpeedS
        {
            get
            {
                return RawPlayback.playbacks[0].playbackSpeed.Value;
            }
            set
            {
                RawPlayback.playbacks[0].playbackSpeed.Value = value;
            }
        }

        public static bool PlayingS
        {
            get
            {
                return RawPlayback.playbacks[0].playing;
            }
        }

        /// <summary>
        /// The getter reads the first instance, and the setter writes to all of them so their loop
        /// flags agree.
        /// </summary>
        public static bool LoopS
        {
            get
            {
                return RawPlayback.playbacks[0].loop;
            }

            set
            {
                foreach (var playback in playbacks)
                {
                    playback.loop = value;
                }
            }
        }

        /// <summary>
        /// Builds the playback state for frame f from this track's timestamp, hip position and body
        /// model and from the recording's version. The receiver turns the raw bytes into a Frame,
        /// and the actor's filters are then applied to it. OnStartLoop fires only when t is exactly
        /// StartTime, as it is after a loop rewind or a seek to the start.
        /// </summary>
        void PushData(int f)
        {
            SmartsuitStudioReceiver receiver = SmartsuitStudioReceiver.IS;
            byte[] data = Info.rawData[f];
            Frame frame;
            SuitDataState dataState = new SuitDataState();
            dataState.isPlayback = true;
            dataState.currentFrame = f;
            dataState.playbackTime = Info.sData[f];
            dataState.bodyModel = Info.bodyModel;
            dataState.hipPos = Info.hipPositions[f];
            dataState.version = currentRecording.version;

            frame = receiver.HandleData(data, dataState);
            actor.FiltersApplied(ref frame);

            if (t == StartTime)
            {
                if (OnStartLoop != null)
                    OnStartLoop();
            }
        }

        void Update()
        {
            // Only the first instance handles the shortcut, so one key press toggles looping once
            // and not once per instance.
            if (this == playbacks[0] && !KeyState.KeyEdit && Input.GetButtonDown("LoopShortcut"))
            {
                LoopS = !LoopS;
            }

            if (!actor.actorAlive)
            {
                return;
            }

            // Keeps t inside the current range, for example after the region or the zoom has
            // changed.
            if (t < StartTime)
            {
                GoTo(StartTime);
            }
            else if (t > EndTime)
            {
                GoTo(EndTime);
            }

            if (!playing)
            {
                // While stopped with no file-backed recording loaded, a take that is being
                // recorded is loaded for viewing without updating the actors.
                if (currentRecording == null || string.IsNullOrEmpty(currentRecording.filename))
                {
                    if (isRecording.Value)
                    {
                        Debug.Log("Loading recording in playback...");
                        RawPlayback.LoadPlayback(activeRecording.Value, false);
                        f = 0;
                        t = StartTime;
                    }
                }
            }

            if (playing)
            {
                // Does not advance while the loaded file is the take still being recorded.
                if (isRecording.Value && currentRecording != null && currentRecording.filename == activeRecording.Value.filename)
                {
                    return;
                }

                if (currentRecording == null)
                {
                    t = StartTime;
                    f = 0;
                }
                else
                {
                    // With speed 1, a frame time of 0.02 s and t = 4.99, t becomes 5.01.
                    t += Time.deltaTime * playbackSpeed.Value;
                    // The pass ends when t runs past either this track's own duration or the end
                    // of the range.
                    if (t > Info.Duration || t > EndTime)
                    {
                        if (loop)
                        {
                            // Rewinds to the start. Because lastFrame is f - 1, the code below
                            // sends the start frame in this same Update, and that fires
                            // OnStartLoop.
                            t = StartTime;
                            f = Info.GetFrameByTime(t);
                            lastFrame = f - 1;
                            JalvorixEditor.CameraNavigation.I.JumpFocus();

                            TriggerFinishLoop();
                        }
                        else
                        {
                            // Without looping, the remaining frames are sent first. They go up to
                            // but not including the frame at EndTime when a region is set, or to
                            // the last recorded frame otherwise. Since parsingFrame is always
                            // lastFrame + 1, the T check looks at that one frame only.
                            int finalFrame = Info.GetFrameByTime(EndTime);

                            int parsingFrame = lastFrame + 1;
                            while (parsingFrame < (region != null ? finalFrame : Info.FramesCount))
                            {
                                bool needsToPlot = false;
                                if (parsingFrame > lastFrame)
                                {
                                    for (int i = lastFrame + 1; i <= parsingFrame; i++)
                                    {
                                        if (Info.HasT(i))
                                        {
                                            needsToPlot = true;
                                            break;
                                        }
                                    }
                                }
                                lastFrame = parsingFrame;
                                PushData(parsingFrame);
                                if (needsToPlot)
                                {
                                    if (actor.isPlayback)
                                    {
                                        Debug.LogWarning("recording try to T pose");
                                    }
                                }

                                parsingFrame++;
                            }

                            // The pass ends before the rewind, and a playback that ends while
                            // others still play holds its last frame until the last one rewinds
                            // them all, so no rewound first frame is taken into a running pass.
                            TriggerFinishLoop();
                            // If the flag is still set, other live actors have not finished, so
                            // this one only pauses. If TriggerFinishLoop cleared the flags, StopS
                            // rewinds every instance. With no OnFinishLoop subscriber the flags
                            // are never cleared, so each instance only pauses.
                            if (finishedLoop) playing = false; else StopS();
                            return;
                        }
                    }

                    // Every frame skipped by a long frame time is still sent in order, e.g.
                    // lastFrame 10 and f 13 send 11, 12 and 13. When time moves backward, only f
                    // is sent.
                    f = Info.GetFrameByTime(t);
                    if (f != lastFrame)
                    {
                        if (f > lastFrame)
                        {
                            for (int parsingFrame = lastFrame + 1; parsingFrame <= f; parsingFrame++)
                            {
                                lastFrame = parsingFrame;
                                PushData(parsingFrame);
                            }
                        }
                        else
                        {
                            lastFrame = f;
                            PushData(f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Actors that are not alive are ignored in the check, so they never hold up the others.
        /// The flags are reset, and the event raised, only when OnFinishLoop has at least one
        /// subscriber.
        /// </summary>
        void TriggerFinishLoop()
        {
            finishedLoop = true;

            bool doneAll = true;
            foreach (var pb in playbacks)
            {
                if (pb.actor.actorAlive && pb.finishedLoop == false)
                {
                    doneAll = false;
                }
            }

            if (doneAll == true)
            {
                if (OnFinishLoop != null)
                {
                    foreach (var pb in playbacks)
                    {
                        pb.finishedLoop = false;
                    }
                    OnFinishLoop();
                }
            }
        }
    }
}
