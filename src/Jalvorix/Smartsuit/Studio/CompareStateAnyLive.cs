/*
 * Passes while at least one live suit reports a frame rate above zero; with no live suits it gives
 * false.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class CompareStateAnyLive : CompareState
    {
        public override bool Pass()
        {
            foreach (var item in StudioBehavior.LiveAliveSuits)
            {
                if (item.FPS > 0) return true;
            }
            return false;
        }
    }
}
