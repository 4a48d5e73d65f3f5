/*
 * Shows the running take's duration, such as "3.50 s", only while isRecording is true, and blanks
 * the label otherwise.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(Text))]
    public class RecordingDurationText : MonoBehaviour
    {
        public BoolReference isRecording;
        public RecInfoReference currentOrLastRecording;

        Text txt;

        void Start()
        {
            // RequireComponent guarantees a Text on this object, so the lookup is done once here
            // rather than every frame.
            txt = GetComponent<Text>();
        }

        // Update is called once per frame
        void Update()
        {
            if (isRecording.Value)
            {
                txt.text = currentOrLastRecording.Value.Duration.ToString("0.00") + " s";
            }
            else
            {
                txt.text = string.Empty;
            }
        }
    }
}
