/*
 * Inspector settings telling a button whether to update its interactable state and which state to
 * compare against.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
    [Serializable]
    public struct ButtonGenericSettings {
        [Tooltip("If checked it will update the button interactable state")]
        public bool updateButtonState;

        [Tooltip("This will be used to check if the button should be clickable or not.")]
        public CompareState state;
    }
}
