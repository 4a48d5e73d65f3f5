/*
 * Each LateUpdate, sets the Selectable's interactable flag to whether the bool variable equals
 * activeOnTrue.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(Selectable))]
    public class InteractableByBoolVariable : MonoBehaviour
    {
        public BoolVariable variable;
        public bool activeOnTrue;

        private Selectable input;

        protected void Start()
        {
            input = GetComponent<Selectable>();
        }

        void LateUpdate()
        {
            // With activeOnTrue false, the control is interactable only while the variable is
            // false.
            input.interactable = activeOnTrue && variable.Value || !activeOnTrue && !variable.Value;
        }
    }
}
