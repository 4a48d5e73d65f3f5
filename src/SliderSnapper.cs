/*
 * Pulls a slider onto a listed value when it comes within snapThresshold of that value, checking
 * once per frame after updates.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class SliderSnapper : MonoBehaviour
{
    public float snapThresshold = 0.05f;
    public float[] snaps;

    private float lastValue;

    Slider _slider;
    Slider Slider
    {
        get
        {
            if (!_slider)
            {
                _slider = GetComponent<Slider>();
            }
            return _slider;
        }
    }

    void Start()
    {
        lastValue = Slider.value;
    }

    private void LateUpdate()
    {
        

        // Example: with a threshold of 0.05 and a snap at 0.5, a value of 0.53 becomes 0.5, and
        // listeners are notified again.
        if (Slider.value != lastValue)
        {
            foreach (var snap in snaps)
            {
                if (Mathf.Abs(snap - Slider.value) <= snapThresshold)
                {
                    Slider.value = snap;

                    Slider.onValueChanged.Invoke(Slider.value);
                }
            }
            lastValue = Slider.value;
        }
    }


}
