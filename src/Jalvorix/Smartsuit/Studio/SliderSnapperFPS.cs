/*
 * Turns a slider into a picker over a fixed list of labelled values. Start makes the slider step
 * through whole indices from 0 to snaps.Length − 1, listens for changes and selects the snap
 * nearest the referenced value. Each change writes the chosen snap's value back to the reference
 * and raises OnSnap with it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(Slider))]
    [ExecuteInEditMode]
    public class SliderSnapperWholeKeys : MonoBehaviour
    {



        public FloatReference reference;
        public int defaultIndex;
        [System.Serializable]
        public struct SnapValue
        {
            public float value;
            public string label;
        }

        public SnapValue[] snaps;

        public OnSnapEvent OnSnap;

        Slider slider;

        void Start()
        {
            slider = GetComponent<Slider>();

            slider.wholeNumbers = true;
            slider.minValue = 0;
            // With an empty snaps array the maximum becomes −1.
            slider.maxValue = (float)snaps.Length - 1;

            slider.onValueChanged.AddListener(OnChange);

            RefreshValue();


        }

        private void RefreshValue()
        {
            int indexToSet = 0;
            // Example: with snaps of 24, 30 and 60 and a reference of 29, index 1 is chosen. Ties
            // keep the earlier snap because the comparison is strict, and a reference more than
            // 1000 from every snap leaves index 0.
            float refOffset = 1000;

            for (int i = 0; i < snaps.Length; i++)
            {
                if (Mathf.Abs(snaps[i].value - reference.Value) < refOffset)
                {
                    refOffset = Mathf.Abs(snaps[i].value - reference.Value);
                    indexToSet = i;
                }
            }

            slider.value = indexToSet;
        }

        private void OnChange(float value)
        {
            if (snaps.Length == 0)
            {
                Debug.LogError("No snaps to snap.");
                return;
            }

            int index = (int)value;
            // Indices past the end are clamped to the last snap.
            if (index >= snaps.Length)
            {
                index = snaps.Length - 1;
            }
            reference.Value = snaps[index].value;
            if (index >= 0)
            {
                OnSnap.Invoke(snaps[index]);
            }
            else
            {
                Debug.LogError("Couldn't snap " + value);
            }
        }

    }

    [System.Serializable]
    public class OnSnapEvent : UnityEvent<SliderSnapperWholeKeys.SnapValue> { }
}
