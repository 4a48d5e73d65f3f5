/*
 * Debug helper that shows the sibling FilteredActor's AutoWalkFilter in the serialized autoWalk
 * field by rescanning the filter list every LateUpdate. The last match wins, and the field keeps
 * its old value once no match remains.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters {
    [RequireComponent(typeof(FilteredActor))]
    public class FilteredActorDebug : MonoBehaviour {
        private FilteredActor actor;
        public AutoWalkFilter autoWalk;

        void Start() {
            actor = GetComponent<FilteredActor>();
        }

        void LateUpdate() {
            for (int i = 0; i < actor.GetFilterCount(); i++) {
                Filter flt = actor.GetFilterAtIndex(i);

                if (flt.GetType() == typeof(AutoWalkFilter))
                    autoWalk = (AutoWalkFilter) flt;
            }
        }
    }
}
