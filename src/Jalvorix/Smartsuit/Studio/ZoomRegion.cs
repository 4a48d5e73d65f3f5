/*
 * Shows and edits a zoom window as two fractions, zoomStart and zoomEnd, between 0 and 1 of the
 * container width. Wheel, pan and drag handlers only write the ZOOM_START and ZOOM_END memory
 * settings; OnMemorySettingChange copies those values into the fields and redraws the region
 * rectangle. LateUpdate redraws it when the container width changes and mirrors playback time on
 * the slider.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio
{
    public class ZoomRegion : StudioBehavior
    {

        public Slider slider;

        float zoomStart;
        float zoomEnd;

        public RectTransform region;
        public RectTransform regionContainer;

        /// <summary>
        /// Container width at the last redraw; also the divisor that turns the pointer's x into a
        /// fraction.
        /// </summary>
        float parentWidth;

        public float scrollZoomStep = 0.1f;
        public float scrollOffset = 0.05f;

        /// <summary>
        /// float.MinValue marks the value as not yet read; Scroll fills it on its first zoom.
        /// </summary>
        float parentX = float.MinValue;


        private void Start()
        {
            base.Start();

            zoomStart = GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
            zoomEnd = GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);

            region.localPosition = new Vector2(zoomStart * regionContainer.rect.width, region.localPosition.y);
            region.sizeDelta = new Vector2((zoomEnd - zoomStart) * regionContainer.rect.width, region.sizeDelta.y);

            parentWidth = regionContainer.rect.width;
        }

        public void Scroll(BaseEventData data)
        {
            if (StudioInput.GetKey(StudioKey.SPECIAL_KEY))
                ScrollOffset(((PointerEventData)data).scrollDelta.y);
            else
            {
                if (parentX == float.MinValue)
                    parentX = transform.parent.GetComponent<RectTransform>().offsetMin.x;

                // With the parent's left offset at 100 and a width of 800, a pointer at x 500
                // gives 0.5.
                float pointerX = (((PointerEventData)data).position.x - parentX) / parentWidth;

                ScrollZoom(((PointerEventData)data).scrollDelta.y, pointerX);
            }
        }

        /// <summary>
        /// Reads the stored values rather than the fields, moves both ends by scrollOffset in
        /// delta's direction and shortens the step at a bound, keeping the width: with end 0.98 and
        /// a 0.05 step forward, the offset becomes 0.02 and the window ends at 1.
        /// </summary>
        public void ScrollOffset(float delta)
        {
            float zoomStart = GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
            float zoomEnd = GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);

            float offset = Mathf.Sign(delta) * scrollOffset;

            if (delta > 0)
            {
                if (zoomEnd + scrollOffset > 1)
                    offset = 1 - zoomEnd;
            }
            else
            {
                if (zoomStart - scrollOffset < 0)
                    offset = -zoomStart;
            }


            SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, zoomStart + offset);
            SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, zoomEnd + offset);
        }

        /// <summary>
        /// Positive delta widens the window by scrollZoomStep, split between the ends by the
        /// pointer's position; overflow past one bound moves to the other end before clamping. With
        /// step 0.1, pointer 0.5 and window 0.01 to 0.5, start becomes -0.04 and end 0.55, then end
        /// takes the 0.04 to reach 0.59 and start is set to 0.
        /// </summary>
        public void ScrollZoom(float delta, float pointerX)
        {
            float zoomStart = GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
            float zoomEnd = GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);

            if (delta > 0)
            {
                zoomStart -= scrollZoomStep * pointerX;
                zoomEnd += scrollZoomStep * (1 - pointerX);

                if (zoomStart < 0)
                {
                    zoomEnd -= zoomStart;

                    if (zoomEnd > 1)
                        zoomEnd = 1;

                    zoomStart = 0;
                }
                else if (zoomEnd > 1)
                {
                    zoomStart -= zoomEnd - 1;

                    if (zoomStart < 0)
                        zoomStart = 0;

                    zoomEnd = 1;
                }


            }
            else
            {
                // Narrowing happens only while the width exceeds twice the step: with the 0.1
                // default, 0.21 shrinks to 0.11 and 0.2 stops changing.
                if (zoomEnd - zoomStart > 2 * scrollZoomStep)
                {
                    zoomStart += scrollZoomStep * pointerX;
                    zoomEnd -= scrollZoomStep * (1 - pointerX);
                }
            }

            SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, zoomStart);
            SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, zoomEnd);
        }


        private void LateUpdate()
        {
            if (RawPlayback.currentRecording != null)
            {
                // 30 seconds into a 120-second recording gives 0.25.
                slider.value = RawPlayback.S_CurrentTime / RawPlayback.currentRecording.Duration;
            }

            if (parentWidth != regionContainer.rect.width)
            {
                parentWidth = regionContainer.rect.width;
                region.localPosition = new Vector2(zoomStart * regionContainer.rect.width, region.localPosition.y);
                region.sizeDelta = new Vector2((zoomEnd - zoomStart) * regionContainer.rect.width, region.sizeDelta.y);
            }


        }

        /// <summary>
        /// Moves the whole window by the drag's pixel delta, first clamping it so neither edge
        /// leaves the container. The end is written before the start, each kept 0.1 from the
        /// other's current value. In a 1000-wide container, a region at x 200 and 300 wide dragged
        /// 50 pixels gives end 0.55 and start 0.25.
        /// </summary>
        public void RegionHandler_OnDragHandler(PointerEventData eventData)
        {
            float offset = eventData.delta.x;

            if ((region.localPosition.x + region.rect.width + offset) / regionContainer.rect.width > 1)
                offset = (1 - zoomEnd) * regionContainer.rect.width;

            if ((region.localPosition.x + offset) / regionContainer.rect.width < 0)
                offset = -(region.localPosition.x);


            float start = Mathf.Min(1, (region.localPosition.x + region.rect.width + offset) / regionContainer.rect.width);
            start = Mathf.Max(zoomStart + 0.1f, start);
            SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, start);


            float end = Mathf.Max(0, (region.localPosition.x + offset) / regionContainer.rect.width);
            end = Mathf.Min(zoomEnd - 0.1f, end);
            SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, end);

        }

        public void RightHandler_OnDragHandler(PointerEventData eventData)
        {

            float offset = eventData.delta.x;


            // A region at x 200, 300 wide in a 1000-wide container, dragged 100 pixels, gives 0.6,
            // held between zoomStart + 0.1 and 1.
            float start = Mathf.Min(1, (region.localPosition.x + region.rect.width + offset) / regionContainer.rect.width);

            start = Mathf.Max(zoomStart + 0.1f, start);
            SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, start);
        }

        public void LeftHandler_OnDragHandler(PointerEventData eventData)
        {
            float offset = eventData.delta.x;
            Debug.Log("Dragging left handler with offset " + eventData.delta);

            float end = Mathf.Max(0, (region.localPosition.x + offset) / regionContainer.rect.width);
            // Start stays at least 0 and at least 0.1 below zoomEnd, keeping a minimum width of
            // 0.1.
            end = Mathf.Min(zoomEnd - 0.1f, end);
            SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, end);
        }

        protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
        {
            if (setting == SolutionSettingsManager.Setting.studio_advanced_playback)
            {
                // Advanced playback set to 0 resets the window to the full range.
                if ((int)value == 0)
                {
                    SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
                    SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);
                }
            }


        }

        protected override void OnMemorySettingChange(MemoryBehavior.StudioMemorySetting setting, object value)
        {
            bool redraw = false;

            switch (setting)
            {
                case MemoryBehavior.StudioMemorySetting.ZOOM_START:
                    this.zoomStart = (float)value;
                    redraw = true;
                    break;

                case MemoryBehavior.StudioMemorySetting.ZOOM_END:
                    this.zoomEnd = (float)value;
                    redraw = true;
                    break;
            }

            if (redraw == true)
            {
                // In an 800-wide container, 0.25 to 0.75 gives x 200 and width 400.
                region.localPosition = new Vector2(zoomStart * regionContainer.rect.width, region.localPosition.y);
                region.sizeDelta = new Vector2((zoomEnd - zoomStart) * regionContainer.rect.width, region.sizeDelta.y);
            }
        }
    }
}
