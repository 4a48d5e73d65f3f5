using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Jalvorix
{
    /// <summary>
    /// Handles when input is sensitive.  Indentifies when a UI element is selected 
    /// </summary>
    public class KeyState
    {
        /// <summary>
        /// True while an InputField has focus, so key shortcuts can skip typed text.
        /// </summary>
        public static bool KeyEdit
        {
            get
            {
                //current selected game object is being edited, dont do string insensitive opperations
                if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.GetComponent<InputField>())
                    return true;
                else
                    return false; 
            }
        }

    }
}
