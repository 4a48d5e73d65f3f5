using System.Collections.Generic;
using UnityEngine;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Studio.Research;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio {
    public class ActorsManager : MonoBehaviour,IActorsManager{

        public delegate void ActorsManagerEvent(SmartsuitStudioActor actor);
        /// <summary>
        /// Raised after a playback actor is claimed from the pool.
        /// </summary>
        public event ActorsManagerEvent OnActorPlaybackReserected;
        /// <summary>
        /// Raised for every playback pool entry each time KillAllPlaybacks runs, whether or not it
        /// was alive.
        /// </summary>
        public event ActorsManagerEvent OnActorPlaybackDied;

        //instance
        public static ActorsManager I;

        //cloning
        [Header("Prefabs")]
        public GameObject actorPrefab;

        //pools
        [Header("Pool size")]
        public int livePoolSize = 5;
        public int playbackPoolSize = 5;

        [HideInInspector]
        public List<SmartsuitStudioActor> livePool = new List<SmartsuitStudioActor>();
        [HideInInspector]
        public List<SmartsuitStudioActor> playbackPool = new List<SmartsuitStudioActor>();

        //actors
        [HideInInspector]
        public List<SmartsuitStudioActor> liveActors = new List<SmartsuitStudioActor>();
        [HideInInspector]
        public List<SmartsuitStudioActor> playbackActors = new List<SmartsuitStudioActor>();

        [HideInInspector]
        public List<SmartsuitStudioActor> allActors = new List<SmartsuitStudioActor>();

        /// <summary>
        /// Matches HubID, the hub name given at resurrection, not the GameObject name, which
        /// carries an L_ prefix.
        /// </summary>
        public SmartsuitStudioActor GetLiveByName(string actorName)
        {
            foreach (SmartsuitStudioActor a in this.liveActors)
            {
                if (a.HubID == actorName)
                {
                    return a;
                }
            }
            return null;
        }
        public SmartsuitStudioActor GetPlaybackByName(string actorName)
        {
            foreach (SmartsuitStudioActor a in this.playbackActors)
            {
                if (a.HubID == actorName)
                {
                    return a;
                }
            }
            return null;
        }

        //awake
        void Awake() {
            I = this;

            // Pool sizes are read once here; changing livePoolSize later does not grow the pool,
            // and ActorTPoser sizes its markers from the same value.
            for (int A=0;A<livePoolSize;A++) {
                livePool.Add(GenerateActor("LiveInPool", false));
            }

            for (int A = 0; A < playbackPoolSize; A++) {
                playbackPool.Add(GenerateActor("PlaybackInPool", true));
            }

        }

        //start
        void Start() {
            // Subscribing in Start relies on SmartsuitReceiver.I having been set by then.
            SmartsuitReceiver.I.OnSuitFrame += I_OnSuitFrame;
            RawPlayback.OnFileUnload += I_OnFileUnload;
            RawPlayback.OnFileLoaded += I_OnFileLoaded;
        }

        private void I_OnFileLoaded() {
            KillAllPlaybacks();

            foreach (SSRInfo info in RawPlayback.currentRecording.ssrInfo)
            {
                // Once the playback pool runs out, ReserectPlayback returns null and the remaining
                // suits in the recording get no actor.
                var actor = ReserectPlayback(info.suitname);
                if (actor == null)
                    break;

                // For any version other than v0.1, a body model from the meta file takes
                // precedence over the one stored with the suit, and sensor and suit IDs are
                // applied.
                if (RawPlayback.currentRecording.version != "v0.1") {

                    var bm = RawPlayback.currentMetaFile.GetBodyModelForSuit(info.suitname);
                    if (bm != null) {
                        actor.SetBody(bm.body);
                    } else {
                        actor.SetBody(info.bodyModel.body);
                    }

                    actor.SetIDs(info.sensorInfo, info.suitIds);
                }
            }

        }

        void OnDestroy() {
            RawPlayback.OnFileUnload -= I_OnFileUnload;
            RawPlayback.OnFileLoaded -= I_OnFileLoaded;
        }

        private void I_OnFileUnload() {
            KillAllPlaybacks();
        }

        //generate actors
        private SmartsuitStudioActor GenerateActor(string charName,bool isPlayback) {
            // Each actor comes from the same prefab and drops the components its role does not
            // use: playback actors lose scaling and recording, live ones lose the cloning, CSV
            // export and raw playback parts.
            SmartsuitStudioActor actor = Instantiate<GameObject>(actorPrefab).GetComponent<SmartsuitStudioActor>();
            actor.name = (isPlayback == false) ? "L_inpool" : "P_inpool";
            actor.isPlayback = isPlayback;

            //turn off components from that actor
            if (actor.isPlayback) {
                Destroy(actor.GetComponent<SmartsuitScale>());
                Destroy(actor.GetComponent<RecorderActor>());
            } else {
                Destroy(actor.GetComponent<CloneActor>());
                Destroy(actor.GetComponent<CloneActorCSV>());
                Destroy(actor.GetComponent<CSVexporter>());
                Destroy(actor.GetComponent<RawPlayback>());
            }

            actor.HubID = charName;
            actor.autoSelect = false;
            actor.actorAlive = false;
            return actor;
        }

        public void KillAllPlaybacks() {
            // Walks the whole pool rather than playbackActors, so entries never claimed are reset
            // too; List.Remove on an absent actor just returns false.
            foreach (SmartsuitStudioActor actor in playbackPool) {
                actor.name = "P_inpool";
                actor.actorAlive = false;
                actor.actorDisplay = true;
                allActors.Remove(actor);
                actor.Kill();
                playbackActors.Remove(actor);
                actor.HubID = "PlaybackInPool";

                if (OnActorPlaybackDied != null)
                    OnActorPlaybackDied(actor);
            }
        }

        //reserect
        public SmartsuitStudioActor ReserectLive(string name) {
            UnityEngine.Debug.Log("Reserecting live : " + name);
            foreach (SmartsuitStudioActor actor in livePool) {
                // The first actor with actorAlive false is claimed; when every entry is alive null
                // is returned and the hub gets no actor.
                if (actor.actorAlive == false) {
                    actor.name = "L_" + name;
                    actor.actorAlive = true;
                    actor.HubID = name;

                    allActors.Add(actor);
                    liveActors.Add(actor);
                    actor.Reserect();

                    return actor;
                }
            }
            return null;
        }

        public SmartsuitStudioActor ReserectPlayback(string name) {
            UnityEngine.Debug.Log("Reserecting playback : " + name);
            foreach (SmartsuitStudioActor actor in playbackPool) {
                if (actor.actorAlive == false) {
                    actor.name = "P_" + name;
                    actor.actorAlive = true;
                    actor.HubID = name;

                    allActors.Add(actor);
                    playbackActors.Add(actor);
                    actor.Reserect();

                    if (OnActorPlaybackReserected != null)
                        OnActorPlaybackReserected(actor);

                    return actor;
                }
            }
            return null;
        }
        //find live
        public bool IsLiveAlive(string name) {
            foreach (SmartsuitStudioActor actor in livePool) {
                // The alive flag is checked too because a live actor returned by KillDeadLive
                // keeps its old HubID.
                if (actor.HubID == name && actor.actorAlive == true) {
                    return true;
                }
            }
            return false;
        }
        //find playback
        public bool IsPlaybackAlive(string name) {
            foreach (SmartsuitStudioActor actor in playbackPool) {
                if (actor.HubID == name && actor.actorAlive == true) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts visible actors in both lists through the static instance, so it needs Awake to
        /// have run.
        /// </summary>
        public static int VisibleActorsCount() {
            int result = 0;
            foreach (var item in I.liveActors)
            {
                if (item.actorVisible) {
                    result ++;
                }
            }

            foreach (var item in I.playbackActors) {
                if (item.actorVisible) {
                    result++;
                }
            }
            
            return result;
        }

        // Update is called once per frame
        void Update() {
        }

        public void KillDeadLive(SmartsuitStudioActor actor) {
            // Only alive actors whose TTL has gone negative go back to the pool; of the two name
            // assignments, the second is the one that stays.
            if (actor.TTL < 0.0f && actor.actorAlive == true) {
                actor.name = "L_inpool";
                actor.actorAlive = false;
                actor.name = "LiveInPool";
                actor.Kill();
                allActors.Remove(actor);
                liveActors.Remove(actor);
            }
        }
 
        //input frame
        private void I_OnSuitFrame(ref Frame hub) {
            // A hub is resurrected only when no actor with its name is alive; otherwise each frame
            // costs one scan of the matching pool.
            bool alive;
            if (hub.state.isPlayback == false) {
                alive = IsLiveAlive(hub.name);
            } else {
                alive = IsPlaybackAlive(hub.name);
            }

            //generate hub one if we dont found any
            if (alive == false) {
                if (hub.state.isPlayback == true) {
                    ReserectPlayback(hub.name);
                } else {
                    ReserectLive(hub.name);
                }
            }
        }

        /// <summary>
        /// Counts live actors that report Recordable, not all live actors; the REST API uses this
        /// to decide whether recording or calibration may start.
        /// </summary>
        public int GetLiveCount() {
            int result = 0;
            foreach (var item in liveActors) {
                if (item.Recordable) {
                    result++;
                }
            }
            return result;
        }

        public ISmartsuit GetLiveByNameGeneric(string actorName) {
            return this.GetLiveByName(actorName);
        }
    }

}
