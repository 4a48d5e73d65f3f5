/*
 * Base for checks tied to a target component; passes only when target is assigned.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public abstract class CompareStateWithBehaviorGeneric<T> : CompareState where T : MonoBehaviour
    {
        public T target;

        public override bool Pass()
        {
            return target != null;
        }
    }
}
