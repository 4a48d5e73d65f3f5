/*
 * Mirrors a slider in a Text label that ends with " x". The label shows either the label of a
 * SliderSnapperWholeKeys snap, when the slider has one, or the slider's value with a fixed number
 * of decimals.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio.UI
{
    [RequireComponent(typeof(Text))]
    public class SliderValueToText : MonoBehaviour
    {
        Text txt;

        [Header("If slider is empty, it'll search in its parents")]
        public Slider slider;
        SliderSnapperWholeKeys snapper;

        public int decimals = 2;

        void Start()
        {
            txt = GetComponent<Text>();
            if (slider == null)
            {
                slider = transform.GetComponentInParent<Slider>();
            }
            
            snapper = slider.GetComponent<SliderSnapperWholeKeys>();

            // Only one source is subscribed: with a snapper, plain value changes do not update the
            // text, and the first label comes from the snapper's default index rather than from
            // the slider's value.
            if (snapper != null)
            {
                snapper.OnSnap.AddListener(OnSnapChanged);
                OnSnapChanged( snapper.snaps[snapper.defaultIndex]);
            }

            else
            {
                slider.onValueChanged.AddListener(OnSliderValueChanged);
                OnSliderValueChanged(slider.value);
            }
        }
        private void OnSnapChanged(SliderSnapperWholeKeys.SnapValue snap)
        {
            txt.text = snap.label + " x";
        }
        void OnSliderValueChanged(float value)
        {
            txt.text = value.ToString(GetFormat()) + " x";
        }

        string GetFormat()
        {
            // With decimals at 2 this builds "0.00", so a value of 1.5 shows as "1.50 x".
            var r = "0.";
            for (int i = 0; i < decimals; i++)
            {
                r += "0";
            }
            return r;
        }
    }
}
