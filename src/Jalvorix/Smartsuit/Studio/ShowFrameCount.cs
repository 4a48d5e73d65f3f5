using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Shows the frame index of the assigned playback, refreshed every frame.
    /// </summary>
    public class ShowFrameCount : MonoBehaviour
    {
        public RawPlayback rawPlayback;
        public Text text;

        // Start is called before the first frame update
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            // Concatenating with an empty string turns the integer into text.
            text.text = string.Empty + rawPlayback.CurrentFrame;
        }
    }
}
