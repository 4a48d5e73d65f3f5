/*
 * Passes while the recorder is recording, which is checked first, or otherwise while any live suit
 * reports FPS above zero; with neither, it fails.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class CompareStateAnyLiveOrRecording : CompareState
    {
        public override bool Pass()
        {
            if (SuitDataRecorder.I.IsRecording()) return true;
            else
            {
                foreach (var item in StudioBehavior.LiveAliveSuits)
                {
                    if (item.FPS > 0) return true;
                }
                return false;
            }
        }
    }
}
