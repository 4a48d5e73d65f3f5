/*
 * Base for behaviours that answer a yes/no state check through Pass.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public abstract class CompareState : StudioBehavior
    {
        public abstract bool Pass();
    }
}
