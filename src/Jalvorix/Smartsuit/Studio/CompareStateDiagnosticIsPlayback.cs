/*
 * Compares the diagnostics panel's actor against the wanted playback and live flags; each Use flag
 * turns its check on, and a check left off always passes.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class CompareStateDiagnosticIsPlayback : CompareStateWithBehaviorGeneric<DiagnosticsPanel>
    {
        public bool UsePlayback;
        public bool IsPlayback;

        public bool UseLive;
        public bool IsLive;

        public override bool Pass()
        {
            if (base.Pass())
            {

                // For example, UsePlayback on with IsPlayback false passes only for non-playback
                // actors.
                bool pba = !UsePlayback || (IsPlayback == target.getActor().isPlayback);
                bool live = !UseLive || (IsLive == target.getActor().isLive);

                return pba && live;
            }
            else
            {
                return false;
            }
        }

    }
}
