/*
 * Links the playback slider to the loaded recording through a zoom window, whose bounds ZOOM_START
 * and ZOOM_END are fractions of the duration. While the handle is not held and no key is being
 * dragged, Update maps the current time into that window. Down pauses and seeks, GoToFrame seeks
 * during the hold, and Up resumes play if it was running at Down. Seeks are clamped to the
 * selected region, if there is one. Move keeps the tooltip showing the time under the cursor, or
 * the playhead time while held.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio
{
    public class RecordingSlider : StudioBehavior
    {
        public BoolReference draggingKey;
        public Slider slider;
        /// <summary>
        /// Whether the first playback was playing at Down, so that Up knows to resume.
        /// </summary>
        bool upContinue;
        public static RecordingSlider I { get; private set; }
        /// <summary>
        /// True between Down and Up; while it is set, Update stops writing the slider value so the
        /// user's drag is not overwritten.
        /// </summary>
        public bool IsDown { get; private set; }
        public RectTransform tipTarget;
        public Tooltip tooltip;
        public GameObject filler;
        RectTransform myTrans;

        void Awake()
        {
            I = this;
        }

        // Use this for initialization
        new void Start()
        {
            base.Start();
            IsDown = false;
            myTrans = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Always 0; RegionContainer passes it as the buffer when it asks for region limits.
        /// </summary>
        public float LimitBuffer
        {
            get
            {
                return 0;
            }
        }

        public float RegionLengthLimit
        {
            get
            {
                // Seconds covered by ten pixels of slider width over the full duration, e.g. 60 s
                // across 600 px gives 1 s. It needs a loaded recording.
                return RawPlayback.currentRecording.Duration / myTrans.rect.width * 10;
            }
        }

        void Update()
        {
            Move();

            // The filler is shown only when there is no meta file, or the meta file has no
            // regions.
            filler.SetActive(RawPlayback.currentMetaFile == null || RawPlayback.currentMetaFile.regions == null || RawPlayback.currentMetaFile.regions.Count == 0);

            // Return early during a handle drag or key drag, so this update does not fight the
            // user's input.
            if (IsDown || draggingKey.Value)
            {
                return;
            }

            if (RawPlayback.currentRecording == null)
            {
                slider.interactable = false;
                slider.value = 0f;
            }
            else
            {
                float zoomStart = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
                float zoomEnd = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);
                slider.interactable = true;
                float valueZ = RawPlayback.S_CurrentTime * 1f / RawPlayback.currentRecording.Duration;
                // Rescales absolute progress into the zoom window. With a window of 0.2–0.6, 30 s
                // of a 100 s take gives (0.3 - 0.2) / 0.4 = 0.25.
                slider.value = (valueZ - zoomStart) / (zoomEnd - zoomStart);
            }
        }

        public void Move(BaseEventData data = null)
        {
            // With no data there is no time to show, so only a placeholder tip is set.
            if (!RawPlayback.hasData)
            {
                tooltip.tip = "no recording loaded";
                return;
            }

            Vector2 strictPos;
            RectTransform parentRect = GetComponent<RectTransform>();
            // Uses the mouse position rather than the event, so Move also works when Update calls
            // it with no event. The null camera suits overlay canvases.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRect, Input.mousePosition, null, out strictPos))
            {
                return;
            }

            // Shifts the centre-based local coordinates to a left/bottom origin, truncated to
            // whole pixels; x = -150 on a 400 px slider gives 50.
            int xL = (int)strictPos.x;
            int yL = (int)strictPos.y;
            if (xL < 0)
            {
                xL = xL + (int)GetComponent<RectTransform>().rect.width / 2;
            }
            else
            {
                xL = xL + (int)GetComponent<RectTransform>().rect.width / 2;
            }
            if (yL > 0)
            {
                yL = yL + (int)GetComponent<RectTransform>().rect.height / 2;
            }
            else
            {
                yL = yL + (int)GetComponent<RectTransform>().rect.height / 2;
            }

            float limitedLocalPos = xL;
            float pp;
            // Fraction of the width under the cursor, 0 at the left edge and 1 at the right; it
            // goes outside that range when the mouse is off the slider.
            pp = limitedLocalPos / GetComponent<RectTransform>().rect.width;

            float zoomStart = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
            float zoomEnd = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);
            // Maps the fraction into the zoom window, then clamps so the tip never names a time
            // outside the window.
            float zoomD = pp * (zoomEnd - zoomStart) + zoomStart;
            float limitedZoomD = Mathf.Min(zoomEnd, zoomD);
            limitedZoomD = Mathf.Max(zoomStart, limitedZoomD);


            if (IsDown)
            {
                // While the handle is held, the tip shows the playhead time instead of the cursor
                // time.
                tooltip.tip = RawPlayback.S_CurrentTime.ToString("0.00") + " s";
            }
            else
            {

                tooltip.tip = (limitedZoomD * RawPlayback.currentRecording.Duration).ToString("0.00") + " s";
            }
        }

        public void Down()
        {
            IsDown = true;
            // Only the first playback's state is saved, but Up resumes every playback.
            upContinue = RawPlayback.playbacks[0].playing;
            RawPlayback.PauseS();
            // Passing true lets a press outside the selected region clear that region before
            // seeking.
            DoGoToFrame(slider.value, true);

            // Pins the tooltip to tipTarget for the length of the hold.
            tooltip.lockOn = true;
            tooltip.followTarget = tipTarget;
        }

        public void Up()
        {
            IsDown = false;
            if (upContinue)
            {
                foreach (RawPlayback p in RawPlayback.playbacks)
                {
                    p.Play(SkeletonTarget.DEFAULT);
                }
            }

            tooltip.lockOn = false;
            tooltip.followTarget = null;
        }

        /// <summary>
        /// Works only during a hold. When the seek was clamped to a region edge, the handle snaps
        /// back to the clamped time so it cannot run past the region.
        /// </summary>
        public void GoToFrame(float percent)
        {
            if (!IsDown)
            {
                return;
            }

            if (!DoGoToFrame(percent, false))
            {
                float zoomStart = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
                float zoomEnd = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);
                slider.value = (RawPlayback.S_CurrentTimeProgress - zoomStart) / (zoomEnd - zoomStart);
            }
        }

        /// <summary>
        /// Turns a slider fraction into seconds through the zoom window and seeks there. With
        /// window 0.5–1 of a 40 s take, percent 0.5 gives 0.75 × 40 = 30 s. Returns false when the
        /// time had to be clamped to the region.
        /// </summary>
        private bool DoGoToFrame(float percent, bool isDown)
        {
            float zoomStart = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
            float zoomEnd = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);
            float zoomD = zoomStart + percent * (zoomEnd - zoomStart);
            float time = zoomD * RawPlayback.currentRecording.Duration;

            bool isOk = true;

            // On a fresh press outside the region the selection is dropped, so only holds that
            // start inside stay bound to it.
            if (isDown && RawPlayback.region != null)
            {
                if (RawPlayback.region.StartTime > time || RawPlayback.region.EndTime < time)
                {
                    RawPlayback.region = null;
                }
            }

            // Editing regions:
            if (RawPlayback.region != null)
            {
                if (RawPlayback.region.StartTime > time)
                {
                    time = RawPlayback.region.StartTime;
                    isOk = false;
                }
                else if (RawPlayback.region.EndTime < time)
                {
                    time = RawPlayback.region.EndTime;
                    isOk = false;
                }
            }

            // Caps the seek at the recording's duration.
            if (time >= RawPlayback.currentRecording.Duration)
            {
                time = RawPlayback.currentRecording.Duration;
            }

            RawPlayback.GoToS(time);
            return isOk;
        }
    }
}
