/*
 * Records live suit data into a RecInfo held in activeRecording, with one info entry per actor's
 * hub ID, and writes it to file when recording stops. Start subscribes to SmartsuitReceiver's data
 * and frame events. Each raw data packet adds hip position, raw bytes, timestamp and VR controller
 * poses, and each frame adds the peak sensor velocity. This happens only while recording is on and
 * only for recordable actors. StartRecording seeds each actor's entry with its last T-pose and
 * starting hip pose. StopRecording computes the result and saves it when enough frames exist.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalvorix.Smartsuit.Networking;

namespace Jalvorix.Smartsuit.Studio
{
    [StudioGenericComponent]
    public class SuitDataRecorder : MonoBehaviour, IRecorder
    {
        public string directory = string.Empty;

        public StringReference selectedDirectory;
        public StudioEvent recordingFinishedEvent;
        public StudioEvent recordingStartedEvent;
        public KeyCode recKC;

        /// <summary>
        /// Set in Awake to the last instance awakened.
        /// </summary>
        public static SuitDataRecorder I;

        public BoolReference isRecording;
        /// <summary>
        /// When assigned, this single actor replaces the actors manager for every lookup, whatever
        /// name is asked for.
        /// </summary>
        public SmartsuitStudioActor oneActor; //if we have only one actor - we use this variable

        public bool useDirectory = false;
        private float startTime = 0f;
        private bool recording { get; set; }
        [SerializeField]
        private RecInfoReference activeRecording;

        public delegate void RecordingEvent();
        public delegate void RecordingFileEvent(RecInfo file);

        public StudioEventRecording OnFlush = null;

        public List<SmartsuitStudioActor> GetLiveActors()
        {
            if (oneActor) {
                // A new one-element list is built on each call.
                var list = new List<SmartsuitStudioActor>();
                list.Add(oneActor);
                return list;
            }
            return ActorsManager.I.liveActors;
        }

        public SmartsuitStudioActor GetLiveActorByName(string actorName)
        {
            if (oneActor)
            {
                return oneActor;
            }
            return ActorsManager.I.GetLiveByName(actorName);
        }

        public string GetDirectory{
            get{
                // The inspector directory wins when useDirectory is set; otherwise the shared
                // selected directory is used.
                if(useDirectory)
                return directory;
                return selectedDirectory.Value;
            }
        }

        private void Awake()
        {
            I = this;
            // The shared flag is what IsRecording reports to others, so it is cleared here to
            // match the private state at startup.
            isRecording.Value = false;
            recording = false;
        }

        void Start()
        {
            // Both handlers are removed again in OnDestroy.
            SmartsuitReceiver.I.OnSuitData += OnSuitData;
            SmartsuitReceiver.I.OnSuitFrame += OnSuitFrame;            
        }

        void OnTPose(SmartsuitStudioActor actor)
        {
            if(recording && actor.Recordable)
            {
                activeRecording.Value.GetInfo(actor.HubID, true).AddT();
            }
        }

        void OnDestroy()
        {
            SmartsuitReceiver.I.OnSuitData -= OnSuitData;
            SmartsuitReceiver.I.OnSuitFrame -= OnSuitFrame;
        }

        public void StartCapture()
        {
            // Calling while already recording does nothing, unlike ToggleRecording.
            if (!recording) StartRecording();
        }

        public void StartCapture(string baseFileName)
        {
            if (!recording) StartRecording(baseFileName);
        }

        public void StopCapture()
        {
            if (recording) StopRecording();
        }

        [StudioGenericMethod]
        public void ToggleRecording()
        {           
            if (recording) StopRecording();
            else StartRecording();
        }

        private void StartRecording(string baseFileName = "take-1")
        {
            // Elapsed time for VR samples is measured from this moment.
            startTime = Time.time;

            recording = true;
            isRecording.Value = true;

            // Each start replaces the previous recording object with a new one built from the
            // directory and baseFileName, default "take-1".
            activeRecording.Value = RecInfo.Create(GetDirectory, baseFileName);

            foreach (var actor in GetLiveActors())
            {
                if (actor.Recordable)
                {
                    RecorderActor recActor = actor.GetComponent<RecorderActor>();
                    if (recActor.lastTPose != null && recActor.lastTPose.Length > 0)
                    {
                        // The stored T-pose is fed through OnSuitData as the first raw sample,
                        // followed by AddT(0) and a zero velocity entry.
                        OnSuitData(recActor.tPoseTimestamp, new SuitDataState(), actor.HubID, recActor.lastTPose);
                        activeRecording.Value.GetInfo(actor.HubID, true).AddT(0);
                        activeRecording.Value.GetInfo(actor.HubID, true).AddV(0f);
                    }

                    // Hip position, hip rotation and heading at start are kept per actor alongside
                    // the samples.
                    activeRecording.Value.GetInfo(actor.HubID, true).HipStartPosition = actor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Hips).position;
                    activeRecording.Value.GetInfo(actor.HubID, true).HipStartRotation = actor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Hips).rotation;
                    activeRecording.Value.GetInfo(actor.HubID, true).heading = actor.Heading;
                
                }
            }

            recordingStartedEvent.Raise();

            StudioAnalytics.CustomEvent("StartRecording");
        }

        private void StopRecording()
        {
            recording = false;
            isRecording.Value = false;
            activeRecording.Value.Calculate();
            // Recordings of two frames or fewer are computed but not saved, and OnFlush is not
            // raised; recordingFinishedEvent fires in both cases.
            if (activeRecording.Value.FramesCount > 2){
                activeRecording.Value.FlashToFile();
                OnFlush.Raise(activeRecording.Value);
            }
            recordingFinishedEvent.Raise();

            StudioAnalytics.CustomEvent("StopRecording");
        }

        private void OnSuitData(float timestamp, SuitDataState state, string suitName, byte[] data)
        {
            // Playback data is never recorded, so replaying a take cannot feed into a new one.
            if (state.isPlayback)
                return;
            var sActor = GetLiveActorByName(suitName);

            if (recording && sActor.Recordable)
            {
                activeRecording.Value.GetInfo(suitName, true).AddHipPosition(GetLiveActorByName(suitName).hipPosition);
                activeRecording.Value.GetInfo(suitName, true).AddRaw(data);
                activeRecording.Value.GetInfo(suitName, true).AddS(timestamp);
                // VR controller poses are stamped with seconds since StartRecording, while the
                // suit sample keeps the timestamp it arrived with.
                activeRecording.Value.GetInfo(suitName, true).AddVRs(Time.time - startTime, VRInput.HeadController, VRInput.LeftController, VRInput.RightController);                
            }
        }

        private void OnSuitFrame(ref Frame hub)
        {
            if (hub.state.isPlayback)
                return;

            var sActor = GetLiveActorByName(hub.name);
            if (recording && sActor.Recordable)
            {
                var vMax = 0.0f;
                for (int i = 0; i < hub.sensors.Length; ++i)
                {
                    Vector3 vVel = hub.sensors[i].UnityVelocity;
                    // Velocities of magnitude 3 or more are left out of the peak; e.g. sensor
                    // speeds 0.5, 1.2 and 4.0 record 1.2, and if all are 3 or more the value is 0.
                    if (vVel.magnitude < 3)
                        vMax = Mathf.Max(vMax, hub.sensors[i].UnityVelocity.magnitude);
                }
                activeRecording.Value.GetInfo(hub.name, true).AddV(vMax);
            }
        }

        private void Update()
        {
            // The key is ignored while KeyState.KeyEdit is set.
            if (!KeyState.KeyEdit)
                if (Input.GetKeyDown(recKC))
                {
                    ToggleRecording();
                }
        }

        public bool IsRecording()
        {
            // Reports the shared flag, which mirrors the private recording state.
            return isRecording.Value;
        }
    }
}
