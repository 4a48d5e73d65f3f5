/*
 * Makes a Selectable interactable when any of several bool variables is in its wanted state,
 * re-evaluated every LateUpdate. VariableState.Pass holds when the variable equals activeOnTrue.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Smartsuit.Studio;
using System;

namespace Jalvorix.Smartsuit.Studio
{
    [Serializable]
    public struct VariableState
    {
        public BoolVariable variable;
        public bool activeOnTrue;

        public bool Pass()
        {
            return activeOnTrue && variable.Value || !activeOnTrue && !variable.Value;
        }
    }

    [RequireComponent(typeof(Selectable))]
    public class InteractableOrBoolVariable : MonoBehaviour
    {
        [Header("If any of the states is true, input will be active")]
        public VariableState[] variablesState;
        

        private Selectable input;

        protected void Start()
        {
            input = GetComponent<Selectable>();
        }

        void LateUpdate()
        {
            // An empty array leaves this false, so the control is never interactable.
            bool shouldBeActive = false;
            foreach (var variableState in variablesState)
            {
                // The loop does not stop at a pass, so every variable's Value is read each frame.
                if (variableState.Pass())
                {
                    shouldBeActive = true;
                }
            }
            input.interactable = shouldBeActive;
        }
    }
}
