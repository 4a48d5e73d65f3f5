/*
 * Binds one InputField to a BodyModel dimension of the panel. When editing ends, the text is
 * checked and the panel re-reads it through setLengthof; the panel writes values back through
 * SetValue. References left unassigned are filled from this object or its children in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Studio.Model;

namespace Jalvorix.Smartsuit.Studio
{
    public class BodyInputField : MonoBehaviour
    {
        public InputField input;
        public Image check;
        public BodyModel.Dimension dimension;

        public BodyDimensionsPanel bodypanel;

        public DimensionHighlighter highlighter;

        public void Start()
        {
            if (highlighter == null)
            {
                highlighter = GetComponent<DimensionHighlighter>();
            }
            if (input == null)
            {
                input = GetComponentInChildren<InputField>();
            }
            if (check == null)
            {
                check = GetComponent<Image>();

            }

            // Turns off listeners set in the inspector, so the handler added below is the only
            // active one.
            removeListeners();
            input.onEndEdit.AddListener((a) => {
                UpdateValue(input);

            });

        }
        void removeListeners()
        {
            for (int i = 0; i < input.onEndEdit.GetPersistentEventCount(); i++)
            {
                input.onEndEdit.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.Off);
            }
        }

        /// <summary>
        /// Text that is not a number becomes "0" before the panel parses it, so a typo sets the
        /// dimension to zero.
        /// </summary>
        public void UpdateValue(InputField field)
        {
            float a;
            if (float.TryParse(field.text, out a))
            { }
            else
            {
                field.text = "0";

            }
            bodypanel.setLengthof(dimension);
        }

        /// <summary>
        /// Shows the magnitude of value. The check image is enabled only for non-negative, set
        /// values.
        /// </summary>
        public void SetValue(float value, Units.UnitType unit)
        {
            input.text = Units.Display(Mathf.Abs(value), unit);
            
            if (check)
            {
                check.enabled = value >= 0 ? true : false;
            }
        }


        /// <summary>
        /// Marks the dimension unset with -1 and passes it to the panel like a typed value.
        /// </summary>
        public void resetValue()
        {
            input.text = "-1";
            if (check)
            {
                check.enabled = false;
            }
            UpdateValue(input);
        }
    }
}
