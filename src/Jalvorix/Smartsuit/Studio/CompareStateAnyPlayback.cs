/*
 * Passes whenever at least one playback suit is in the alive list.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class CompareStateAnyPlayback : CompareState
    {
        public override bool Pass()
        {
            return StudioBehavior.PlaybackAliveSuits.Count > 0;
        }
    }
}
