/*
 * Resets a slider to its default on a double click and passes every press on to the state handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SliderResetter : MonoBehaviour, IPointerDownHandler
{
    public Slider slider;
    public ButtonGUIState state;

    public float defaultValue = 1;

    private float previousTime = -1;
    private float maxDoubleClickTime = 0.3f;

    public void OnPointerDown(PointerEventData eventData)
    {
        Debug.Log("clicked");
        // Two presses less than 0.3 s apart reset the slider: presses at 5.0 s and 5.2 s do,
        // presses at 5.0 s and 5.4 s do not. The −1 reset makes a third press start a new pair.
        if (Time.time - previousTime < maxDoubleClickTime)
        {
            Debug.Log("double clicked");
            slider.value = defaultValue;
            slider.onValueChanged.Invoke(slider.value);
            previousTime = -1;
        }
        else
        {
            previousTime = Time.time;
        }

        ExecuteEvents.pointerDownHandler(state, eventData);


    }
}
