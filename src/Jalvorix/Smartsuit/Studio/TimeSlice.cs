/*
 * Draws the time labels along the timeline. The master instance clones itself MaximumOccurancies
 * times under the same parent, giving each clone the next index. Each LateUpdate, every label
 * places itself index steps past the last step at or before the zoom start. The step size and
 * number format depend on how many seconds the zoom window spans compared with precision.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class TimeSlice : StudioBehavior
    {
        public int index;
        public Text txt;
        [HideInInspector]
        public bool master = true;
        public float precision = 3f;

        RectTransform parentRect;

        /// <summary>
        /// With the default precision of 3, this is 33 clones, or 34 labels in all.
        /// </summary>
        public int MaximumOccurancies => (int)(precision * 11f);

        // Use this for initialization
        new void Start()
        {
            if (master)
            {
                // A clone copies master = true, so master is cleared on each clone before its own
                // Start runs; otherwise every clone would clone again.
                index = 0;
                for (int i = 0; i < MaximumOccurancies; i++)
                {
                    GameObject go = Instantiate(gameObject, _Transform.parent);
                    go.GetComponent<TimeSlice>().master = false;
                    go.GetComponent<TimeSlice>().index = i + 1;
                }
            }
            parentRect = _Transform.parent as RectTransform;
        }

        void LateUpdate()
        {
            if (RawPlayback.currentRecording == null)
            {
                // Parks the label off to the left when nothing is loaded.
                transform.localPosition = new Vector2(-100, 0);
                return;
            }

            float zoomStart = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
            float zoomEnd = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);

            float zs = zoomStart;
            float ze = zoomEnd;

            if (RawPlayback.currentRecording != null)
            {
                zs *= RawPlayback.currentRecording.Duration;
                ze *= RawPlayback.currentRecording.Duration;
            }

            float zel = (ze - zs);

            float delta = 1f;
            string txtFormat = "0.";
            // Picks the step from the window length. With precision 3: under 0.03 s the step is
            // 0.001 s, under 0.3 s it is 0.01, under 3 s it is 0.1, under 30 s it is 1, under 300
            // s it is 10, and otherwise 100.
            if (zel < precision * 0.01f)
            {
                delta = 0.001f;
                txtFormat = "0.000";
            }
            else if (zel < precision * 0.1f)
            {
                delta = 0.01f;
                txtFormat = "0.00";
            }
            else if (zel < precision * 1f)
            {
                delta = 0.1f;
                txtFormat = "0.0";
            }
            else if (zel < precision * 10f)
            {
                delta = 1f;
                txtFormat = "0.";
            }
            else if (zel < precision * 100f)
            {
                delta = 10f;
                txtFormat = "0.";
            }
            else
            {
                delta = 100f;
                txtFormat = "0.";
            }

            // mdiv counts whole steps before the window start. For a 12.5–20 s window (length 7.5
            // s, step 1), mdiv is 12, so index 3 shows 15 at (15 - 12.5) / 7.5 ≈ 0.333 of the
            // width.
            int mdiv = (int)(zs / delta);
            float tval = delta * (index + mdiv);

            float normed = (tval - zs) / zel;
            // Labels outside the window hide their text but still move.
            txt.gameObject.SetActive(normed >= 0 && normed <= 1);
            transform.localPosition = new Vector2(parentRect.rect.width * normed, 0);
            txt.text = tval.ToString(txtFormat);
        }
    }
}
