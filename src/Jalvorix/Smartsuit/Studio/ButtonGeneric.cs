/*
 * Connects a UI Button to a configurable action and runs it on click only when an optional state
 * condition passes. It can also set the button's interactable flag from that condition each frame.
 * Two attribute types with no members, one for classes and one for methods, are declared here too.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(UnityEngine.UI.Button))]
    public class ButtonGeneric : MonoBehaviour
    {
        public GenericAction action;

        public ButtonGenericSettings settings;

        Button btn;
        // Use this for initialization
        public void Start()
        {
            btn = GetComponent<Button>();
            btn.onClick.AddListener(OnClick);
            
        }
         
        void OnClick()
        {
            Debug.Log("Button clicked!!");
            if (AllowExecution())
            {
                action.Execute();
            }

        }

        private void Update()
        {
            if (settings.updateButtonState)
            {
                btn.interactable = AllowExecution();
            }
        }

        bool AllowExecution()
        {
            // Unity's implicit bool conversion treats a missing or destroyed state as false, so
            // with no state assigned the action always runs.
            return !settings.state || settings.state.Pass();
        }
    }



    [AttributeUsage(
        System.AttributeTargets.Class,
        Inherited = true,
        AllowMultiple = true
)]
    public class StudioGenericComponent : System.Attribute
    {

    }
    [AttributeUsage(
    AttributeTargets.Method,
    Inherited = true,
    AllowMultiple = true
)]
    public class StudioGenericMethod : System.Attribute
    {

    }
}
