/*
 * Tests whether a referenced port number falls inside the receiver's listen port range, or outside
 * it when inverseLogic is set.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class CompareStateIntInListenPorts : CompareState
    {
        public UIntReference reference;
        public bool inverseLogic;

        public override bool Pass()
        {
            // Both ends are inclusive: with a range of 100–110, 110 overlaps and 111 does not.
            bool overlaps = reference.Value >= Networking.SmartsuitReceiver.I.portRangeStart && reference.Value <= Networking.SmartsuitReceiver.I.portRangeEnd;
            if (inverseLogic)
            {
                return !overlaps;
            }
            else
            {

                return overlaps;
            }
        }

    }
}
