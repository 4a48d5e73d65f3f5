/*
 * Drives the A-pose calibration of live suits and places one ZeroMarker per visible live actor.
 * StartAPose resets markers and actors, then a coroutine counts down, restarts each eligible
 * actor, waits, calibrates and centres it, and clears countingDown at the end. The marker array is
 * built in Start with one slot per live pool entry, so it relies on ActorsManager having filled
 * its pools in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalvorix.Studio;
using Jalvorix.Smartsuit.Networking;

namespace Jalvorix.Smartsuit.Studio {

    public class ActorTPoser : MonoBehaviour{

        class ActorRestartState {
            public SmartsuitStudioActor actor;
            public bool turnedOff = false;
            public bool turnedOn = false;
            public float timeStart = 0.0f;
        }

        public static ActorTPoser I;

        public float countDown = 0.0f;
        public bool countingDown = false;   
        public ZeroMarker _marker;
        private ZeroMarker[] markers;
        public bool isAPose = true;
        private bool doAPose = true;
        List<ActorRestartState> waitForActors = new List<ActorRestartState>();

        /// <summary>
        /// With the default 3 seconds the coroutine runs about 3 seconds of frames plus two
        /// half-second waits before countingDown turns false.
        /// </summary>
        public void StartAPose(float seconds = 3.0f) {
            waitForActors.Clear();
            ResetActors();

            countingDown = true;
            countDown = seconds;
            isAPose = true;
            doAPose = true;
            StartCoroutine(PerformAPoseEnum());
        }

        public void ResetPositions() {
            int actorCount = 0;
            foreach (SmartsuitStudioActor actor in ActorsManager.I.liveActors) {
                if (actor.isPlayback == false && actor.actorVisible == true && actor.FPS > 0.0f) {
                    // Indexing by the running count stays inside markers because live actors come
                    // from the live pool, which holds livePoolSize entries, the length of markers.
                    markers[actorCount].SetActor(actor, actorCount);
                    markers[actorCount].CenterActor(delay: 0.0f);
                    actorCount++;
                }
            }
        }

        void Awake() {
            I = this;
        }

        void Start() {
            ReadyMarkers();
        }

        void ReadyMarkers() {
            int actorCount = ActorsManager.I.liveActors.Count;
            // Markers are spawned one unit apart along x and hidden until ResetActors assigns
            // them; marker 0 is made primary, so livePoolSize must be at least 1.
            markers = new ZeroMarker[ActorsManager.I.livePoolSize];

            for (int A = 0; A < markers.Length; A++) {
                markers[A] = Instantiate<ZeroMarker>(_marker, Vector3.right * A, Quaternion.identity);
                markers[A].Hide();
            }
            
            markers[0].SetPrimary();
        }

        IEnumerator PerformAPoseEnum() {
            countingDown = true;
            while (countDown > 0.0f) {
                // Holding Escape during the countdown drops the calibration without restarting or
                // calibrating anyone.
                if (Input.GetKey(KeyCode.Escape)) {
                    waitForActors.Clear();
                    countingDown = false;
                    countDown = 0.0f;
                    yield break;
                }
                countDown -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            doAPose = false;

            foreach (SmartsuitStudioActor actor in ActorsManager.I.liveActors) {
                // Eligible actors are live, visible and reporting a positive FPS; the same filter
                // runs again after the wait, so an actor that drops out in between is skipped.
                if (actor.isPlayback == false && actor.actorVisible == true && isAPose && actor.FPS > 0.0f) {
                    waitForActors.Add(new ActorRestartState() { actor = actor, turnedOff = true, turnedOn = false, timeStart = Time.time } );
                    actor.Restart();
                }
            }

            yield return new WaitForSeconds(0.5f);
            int ActorCount = 0;
            foreach(SmartsuitStudioActor actor in ActorsManager.I.liveActors) {
                if (actor.isPlayback == false && actor.actorVisible == true && isAPose && actor.FPS > 0.0f) {
                    actor.Calibrate();
                    markers[ActorCount].SetActor(actor, ActorCount);
                    markers[ActorCount].CenterActor(delay: 0.15f);
                    ActorCount++;
                }
            }

            yield return new WaitForSeconds(0.5f);

            countingDown = false;
        }

        public void Peak() {
            ResetActors(false);
        }

        void ResetActors(bool doReset = true) {

            int actorCount = 0;
            var count = ActorsManager.VisibleActorsCount();

            // Actor colours are used only with two or more visible actors, playback ones included;
            // one live and one playback actor visible gives count 2.
            ZeroMarker.useActorColor = (count > 1) ? true : false;

            foreach (SmartsuitStudioActor actor in ActorsManager.I.liveActors) {
                if (actor.actorVisible == true && actor.isPlayback == false) {
                    markers[actorCount].SetActor(actor, actorCount);
                    markers[actorCount].Peak();

                    if (doReset)
                        markers[actorCount].ResetActor();

                    actorCount++;
                }
            }

            for (int A = actorCount; A < markers.Length; A++) {
                markers[A].Hide();
            }

            if (count == 0)
                markers[0].SetPrimary();
        }
    }
}
