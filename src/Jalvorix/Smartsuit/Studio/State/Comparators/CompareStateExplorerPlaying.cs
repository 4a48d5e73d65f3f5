/*
 * Passes when the explorer row's full path equals the path of the recording currently loaded for
 * playback.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.State.Comparators
{
    public class CompareStateExplorerPlaying : CompareStateWithBehaviorGeneric<ExplorerRow>
    {
        public override bool Pass()
        {
            return base.Pass() && RawPlayback.currentRecording != null && RawPlayback.currentRecording.fullpath == target.fullpath;
        }
    }
}
