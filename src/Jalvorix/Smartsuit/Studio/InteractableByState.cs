/*
 * Each LateUpdate, makes the Selectable interactable exactly when the CompareState passes. Polling
 * lets the control follow state changes without any listener.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(Selectable))]
    public class InteractableByState : MonoBehaviour
    {
        public CompareState state;
        
        private Selectable input;

        protected void Start()
        {
            input = GetComponent<Selectable>();
        }

        void LateUpdate()
        {
            input.interactable = state.Pass();
        }
    }
}
