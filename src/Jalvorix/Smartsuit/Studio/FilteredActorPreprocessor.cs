/*
 * When a playback file loads, runs filter preprocessing on each playback actor in turn. It waits
 * for one actor's FilteredActor to finish before starting the next, then starts playback.
 * Preprocessing stays true from the load until the whole sequence ends.
 */
using System;
using System.Collections;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
    public class FilteredActorPreprocessor : StudioBehavior {
        public static FilteredActorPreprocessor I;
        public DataSourceActors playbacks;

        void Awake() {
            I = this;
        }

        public bool Preprocessing { get; private set; }

        void Start() {
            base.Start();
            StartCoroutine(AfterAFrame());
        }

        IEnumerator AfterAFrame() {
            yield return null;
        }

        protected override void OnPlaybackFileLoaded() {
            // With no playbacks the flag stays false and playback is not started here.
            Preprocessing = playbacks.Count > 0;
            Debug.Log("playbacks on datachange "+playbacks.Count);
            if (Preprocessing)
                StartCoroutine(PreprocessAllPlaybacks());
        }

        IEnumerator PreprocessAllPlaybacks() {
            Debug.Log("Preprocessing all playbacks..."+playbacks.Count);
            // There is a half-second pause before the first actor and a tenth of a second between
            // actors.
            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < playbacks.Count; i++) {
                Debug.Log("Preprocessing : "+playbacks.Data[i].Actor.name);
                FilteredActor act = playbacks.Data[i].Actor.GetComponent<FilteredActor>();
                act.PreprocessAllFilters();
                yield return null;

                // Polls each frame until the actor clears its Preprocessing flag, which
                // FilteredActor does in PreprocessAllDone.
                while (act.Preprocessing) {
                    yield return null;
                }

                yield return new WaitForSeconds(0.1f);
            }

            yield return null;

            Preprocessing = false;
            RawPlayback.PlayS();
        }
    }
}
