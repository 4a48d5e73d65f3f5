/*
 * Draws one draggable key of a filter curve inside a FilterRegion and turns pointer and keyboard
 * input into moves of that key. RelativeFrame holds time as a fraction of the recording and value
 * as a 0 to 1 height. ApplyPosition maps these into pixels using the zoom window from
 * MemoryBehavior and the container's size, and it reruns on resize, zoom change and unlock.
 * Dragging the key or its horizontal handle pauses playback, scrubs to the key's time and snaps
 * onto any duplicate the container reports. Ending the drag restores playback. The static selected
 * field is shared by all keys and their handles.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(Image))]
    public partial class StudioKeyFrame : StudioBehavior, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler
    {
		public delegate void StudioKeyFrameAction(PointerEventData eventData);
		/// <summary>
		/// Also raised with null event data when a keyboard press or double click changes the
		/// value; OnKeyDragDone follows in those cases.
		/// </summary>
		public event StudioKeyFrameAction OnKeyDrag;
		public event StudioKeyFrameAction OnKeyDragDone;
		public BoolReference draggingKey;
		public ZoomHandler horizontalHandle;

		public GameObject nonWholeKeyHandle;
		public CanvasGroup group;
		private bool lockPosition;
		public Color normalColor = Color.white, selectedColor = Colors.Orange, normalColorWholeKeys = Colors.LightGrey, selectedColorWholeKeys = Colors.Orange;

		/// <summary>
		/// While locked, ApplyPosition returns at once; UnlockPosition repositions immediately.
		/// </summary>
		public void LockPosition()
		{
			this.lockPosition = true;
		}

		public void UnlockPosition()
		{
			this.lockPosition = false;
			this.ApplyPosition();
		}

        public Keyframe Frame
        {
            // Pixel form of RelativeFrame, one pixel less and clamped at zero: time 0.5 and value
            // 1 in an 800 by 100 region give (399, 99).
            get { return new Keyframe(Mathf.Max(0, RelativeFrame.time * container.currentSize.width - 1), Mathf.Max(0, RelativeFrame.value * container.currentSize.height - 1)); }
        }
        public Keyframe RelativeFrame { get; private set; }
        public FilterRegion container { get; private set; }

        public void SetTime(float time)
        {
            RelativeFrame = new Keyframe(time, RelativeFrame.value);
            ApplyPosition();
        }

		/// <summary>
		/// Static, so only one key is selected across all regions at a time.
		/// </summary>
		public static StudioKeyFrame selected;
		/// <summary>
		/// Starting at -10 keeps the first click from counting as a double click.
		/// </summary>
		private float lastClicked=-10f;
        private Image bg;
        private bool inited;

        /// <summary>
        /// Must run before Start, or Start deactivates the object.
        /// </summary>
        public void Init(FilterRegion pContainer, float time, float value)
        {
            inited = true;
            var val = value;
            RelativeFrame = new Keyframe(time, val);
            container = pContainer;
            this.bg = GetComponent<Image>();
            container.OnResize += Container_OnResize;
        }

        protected override void OnMemorySettingChange(MemoryBehavior.StudioMemorySetting setting, object value)
        {
            // Zoom settings can change before Init sets the container, so positioning waits until
            // then.
            if (!inited)
                return;
            switch (setting)
            {
                case MemoryBehavior.StudioMemorySetting.ZOOM_START:
                case MemoryBehavior.StudioMemorySetting.ZOOM_END:
                    ApplyPosition();
                    break;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            draggingKey.Value = true;
            var zoomStartTime = MemoryBehavior.GetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
            var zoomEndTime = MemoryBehavior.GetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);

            var mouse = container.GetMousePixel();
            var mouseXPercentage = mouse.x / container.currentSize.width;
            // Maps the pointer across the visible zoom window: with a 0.2 to 0.6 window and the
            // pointer at 200 of 800 pixels, time is 0.2 + 0.25 * 0.4 = 0.3.
            var time = zoomStartTime + (mouseXPercentage * (zoomEndTime - zoomStartTime));

            var mouseYPercentage = mouse.y / container.currentSize.height;
            // Whole-key regions allow only 0 and 1, so a height of 0.3 becomes 0 and 0.7 becomes
            // 1.
            if (container.useWholeKeys)
            {
                if (mouseYPercentage < 0.5f)
                    mouseYPercentage = 0;
                else
                    mouseYPercentage = 1;
            }
            RelativeFrame = new Keyframe(time, mouseYPercentage);

            RawPlayback.GoToS((RelativeFrame.time) * RawPlayback.currentRecording.Duration);
            ApplyPosition();

            // When the container reports a duplicate, this key copies that key's time.
            var trace = container.FindDuplicate(this);
            if (trace)
            {
                RelativeFrame = new Keyframe(trace.RelativeFrame.time, mouseYPercentage);
                ApplyPosition();
            }

            if (OnKeyDrag != null)
                OnKeyDrag.Invoke(eventData);
        }

        private void ApplyPosition()
        {
            if (lockPosition)
                return;
            var zoomStartTime = MemoryBehavior.GetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
            var zoomEndTime = MemoryBehavior.GetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);

            // The key's place in the zoom window: time 0.4 in a 0.2 to 0.6 window gives 0.5, and
            // anything outside 0 to 1 is hidden by zero scale.
            float xd = ((RelativeFrame.time - zoomStartTime) / (zoomEndTime - zoomStartTime));
            if(xd >= 0 && xd <= 1)
                transform.localScale = Vector3.one;
            else
                transform.localScale = Vector3.zero;
            transform.localPosition = new Vector2(xd * container.currentSize.width, Frame.value);
            horizontalHandle.transform.localPosition = new Vector2(0, -Frame.value);
            if (transform.localPosition.x < 0)
            {
                transform.localScale = Vector3.zero;
            }
        }

        private void Container_OnResize(Rect prevSize, Rect currSize)
        {
            ApplyPosition();
        }

        void Start()
        {
            base.Start();
            if (!inited)
            {
                gameObject.SetActive(false);
                return;
            }
            ApplyPosition();

            nonWholeKeyHandle.gameObject.SetActive(!container.useWholeKeys);
            horizontalHandle.gameObject.SetActive(container.useWholeKeys);
        }


		public void HorizontalHandle_OnPointerDownHandler(PointerEventData eventData)
		{
			selected = this;
		}

		void SelectFilter(bool wasClick)
		{
			// A second click within 0.3 seconds toggles a whole key between 0 and 1. lastClicked
			// is left unchanged here, so further clicks within that time keep toggling.
			if (Time.time - lastClicked < .3f)
			{
				// active
				if (container.useWholeKeys)
				{
					// toggle the value
					this.RelativeFrame = new Keyframe(this.RelativeFrame.time, this.RelativeFrame.value == 1 ? 0 : 1);
					ApplyPosition();

					if (this.OnKeyDrag != null)
						this.OnKeyDrag(null);
					if (OnKeyDragDone != null)
						OnKeyDragDone(null);
				}
			}
			else
			{
				// inactive
				lastClicked = Time.time;

				selected = this;
			}
		}

		bool restartPlaying;
		float previousPlayheadTime;

		/// <summary>
		/// Same start-of-drag bookkeeping as OnBeginDrag, without touching selection.
		/// </summary>
		public void HorizontalHandle_OnBeginDragHandler(PointerEventData eventData)
		{
			Debug.Log("BeginDrag!!!");
			restartPlaying = RawPlayback.PlayingS;
			previousPlayheadTime = RawPlayback.S_CurrentTime;
			RawPlayback.PauseS();
		}

		public void HorizontalHandle_OnEndDragHandler(PointerEventData eventData)
		{
			draggingKey.Value = false;
			if (OnKeyDragDone != null)
				OnKeyDragDone(eventData);
			RawPlayback.GoToS(previousPlayheadTime);
			if (restartPlaying)
			{
				RawPlayback.PlayS();
			}
			container.RemoveDuplicates(this);
		}

		public void HorizontalHandle_OnDragHandler(PointerEventData eventData)
		{
			Debug.Log("Dragging!!!");
			draggingKey.Value = true;
			var zoomStartTime = MemoryBehavior.GetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
			var zoomEndTime = MemoryBehavior.GetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);

			var mouse = container.GetMousePixel();
			var mouseXPercentage = mouse.x / container.currentSize.width;
			var time = zoomStartTime + (mouseXPercentage * (zoomEndTime - zoomStartTime));

			// Changes time only and keeps the value, unlike OnDrag.
			RelativeFrame = new Keyframe(time, RelativeFrame.value);

			RawPlayback.GoToS((RelativeFrame.time) * RawPlayback.currentRecording.Duration);
			ApplyPosition();

			var trace = container.FindDuplicate(this);
			if (trace)
			{
				RelativeFrame = new Keyframe(trace.RelativeFrame.time, RelativeFrame.value);
				ApplyPosition();
			}
			if (OnKeyDrag != null)
				OnKeyDrag.Invoke(eventData);
		}

		void OnDestroy()
		{
			base.OnDestroy();
			if (container)
				container.OnResize -= Container_OnResize;
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			restartPlaying = RawPlayback.PlayingS;
			previousPlayheadTime = RawPlayback.S_CurrentTime;
			RawPlayback.PauseS();
			// Counts as a click, so starting a drag selects the key and can complete a double
			// click.
			SelectFilter(false);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			SelectFilter(true);
		}

        private void LateUpdate()
		{
			// Alpha is reset each frame and drops to zero only while this key is the duplicate of
			// the selected key in the same region.
			group.alpha = 1;
			if (selected && selected.container==container)
			{
				var trace = container.FindDuplicate(selected);
				if (trace == this)
				{
					// we're in the duplicate one, hide it
					group.alpha = 0;
				}
			}
			if (container.useWholeKeys)
			{
				bg.color = selected != this ? normalColorWholeKeys : selectedColorWholeKeys;
			}
			else
			{
				bg.color = selected != this ? normalColor : selectedColor;
			}

			// Deletion needs the container's consent. The check repeats every frame while X is
			// held.
			if (Input.GetKey(KeyCode.X))
            {
				if (selected == this)
                {
					// delete yourself!
					if (container.DeleteFrame(this))
						Destroy(this.gameObject);
				}
            }
			if (selected == this)
			{
				// -1 means no digit is held; holding 0 or 1 sets the value and raises both events
				// every frame.
				float newYVal = -1;
				if (Input.GetKey(KeyCode.Keypad0)|| Input.GetKey(KeyCode.Alpha0))
				{
					newYVal = 0;
				}
				else if (Input.GetKey(KeyCode.Keypad1) || Input.GetKey(KeyCode.Alpha1))
				{
					newYVal = 1;
				}
				if (newYVal != -1)
				{
					this.RelativeFrame = new Keyframe(this.RelativeFrame.time, newYVal);
					ApplyPosition();

					if (this.OnKeyDrag != null)
						this.OnKeyDrag(null);
					if (OnKeyDragDone != null)
						OnKeyDragDone(null);
				}
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			selected = this;
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			draggingKey.Value = false;
			RawPlayback.GoToS(previousPlayheadTime);
			if (restartPlaying)
			{
				RawPlayback.PlayS();
			}
			if (OnKeyDragDone != null)
				OnKeyDragDone(eventData);
			container.RemoveDuplicates(this);
		}
	}
}
