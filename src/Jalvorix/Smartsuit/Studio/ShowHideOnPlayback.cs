/*
 * Slides and fades a panel in while a recording is loaded and out when none is. showTime and
 * hideTime record when the loaded state last turned on or off. The Lerp factor is the time since
 * that change divided by moveSpeed or fadeSpeed. The panel moves between local y 0 and moveLength,
 * keeping x and z, while the alpha of bgImg and txt heads toward 1 or 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public partial class ShowHideOnPlayback : MonoBehaviour
    {
        public Image bgImg;
        public Text txt;
        public float fadeSpeed;
        public float moveSpeed;
        public int moveLength;

        private float showTime, hideTime;
        private Vector3 curPos;

        /// <summary>
        /// Serialized values set on the component replace these constructor defaults.
        /// </summary>
        public ShowHideOnPlayback()
        {
            fadeSpeed = 2f;
            moveSpeed = 2f;
            moveLength = -30;
            curPos = Vector3.zero;
        }

        // Use this for initialization
        void Start()
        {
            // The start position is read here, so the first frames ease from where the panel was
            // placed.
            curPos = transform.localPosition;

            showTime = Time.time;
            hideTime = Time.time;
        }

        // Update is called once per frame
        void Update()
        {

            bool hasRecording = RawPlayback.currentRecording != null;

            // Resets showTime only on the change into the loaded state; afterwards showTime stays
            // above hideTime and is left alone.
            if (hasRecording && hideTime >= showTime)
            {
                showTime = Time.time;
            }

            if (!hasRecording && showTime >= hideTime)
            {
                hideTime = Time.time;
            }

            // Because curPos is fed back into itself, it eases further every frame. With moveSpeed
            // 2, one second after a change each step covers half the remaining gap; from two
            // seconds on, the factor is capped at 1 and the panel lands.
            curPos = Vector3.Lerp(curPos, hasRecording ? new Vector3(0, 0, 0) : new Vector3(0, moveLength, 0), hasRecording ? (Time.time - showTime) / moveSpeed : (Time.time - hideTime) / moveSpeed);

            // Writes only whole-pixel changes, so y stays on integers and sub-pixel drift is not
            // applied every frame.
            if (Mathf.Abs((int)curPos.y - (int)transform.localPosition.y) >= 1)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, (int)curPos.y, transform.localPosition.z);
            }

            if (bgImg)
            {
                bgImg.color = Color.Lerp(bgImg.color, hasRecording ? new Color(bgImg.color.r, bgImg.color.g, bgImg.color.b, 1f) : new Color(bgImg.color.r, bgImg.color.g, bgImg.color.b, 0f), hasRecording ? (Time.time - showTime) / fadeSpeed : (Time.time - hideTime) / fadeSpeed);

            }

            if (txt)
            {
                txt.color = Color.Lerp(txt.color, hasRecording ? new Color(txt.color.r, txt.color.g, txt.color.b, 1f) : new Color(txt.color.r, txt.color.g, txt.color.b, 0f), hasRecording ? (Time.time - showTime) / fadeSpeed : (Time.time - hideTime) / fadeSpeed);
            }
        }
    }
}
