/*
 * A SmartsuitLinked component for a SmartsuitStudioActor that exposes SyncHeadTo with a direction
 * and a time that defaults to 1.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class SmartsuitVR : SmartsuitLinked<SmartsuitStudioActor>
    {

        public void SyncHeadTo(Vector3 direction, float timeToReach= 1)
        {

        }

    }
}
