using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    /**
     * Behavior class specialized in UI functions 
     */
    [RequireComponent(typeof(RectTransform))]
    public class StudioUIBehavior : StudioBehavior
    {
        // Delegates
        public delegate void OnStudioUIBehaviorEvent();

        /// <summary>
        /// Carries the rect from before the change and the rect after it, so handlers can compute
        /// deltas.
        /// </summary>
        public delegate void OnStudioUIBehaviorSizeEvent(Rect prevSize, Rect currSize);

        public delegate void OnStudioUIBehaviorPointerEvent(PointerEventData eventData);

        // Cache
        private OnStudioUIBehaviorSizeEvent onLateResize;
        private OnStudioUIBehaviorSizeEvent onResize;

        /// <summary>
        /// Last rect seen by the resize check; it starts from the first rect read in Start.
        /// </summary>
        [HideInInspector] public Rect currentSize;

        // Public properties
        [HideInInspector] public RectTransform myRectTransform;

        public event OnStudioUIBehaviorSizeEvent OnResize
        {
            add { onResize += value; }
            remove { onResize -= value; }
        }

        protected virtual void OnResizeMyTransform(Rect prevSize, Rect currSize)
        {
            // Do nothing
        }

        protected virtual void OnLateResizeMyTransform(Rect prevSize, Rect currSize)
        {
            // Do nothing
        }

        // Use MonoBehaviour methods
        protected new void Start()
        {
            base.Start();
            // Must be set before the first LateUpdate, which reads it without a null check.
            myRectTransform = GetComponent<RectTransform>();
            currentSize = myRectTransform.rect;
        }

        protected new void LateUpdate()
        {
            // Resize all those panels
            if (HasUISizeChanged())
            {
                // Keep the old rect so every callback gets the same before/after pair.
                var prevSize = currentSize;
                currentSize = myRectTransform.rect;
                // Order per change is the subclass hook, then external OnResize subscribers, then
                // the late subclass hook, then OnLateResize subscribers.
                OnResizeMyTransform(prevSize, currentSize);

                if (onResize != null) onResize(prevSize, myRectTransform.rect);

                OnLateResizeMyTransform(prevSize, currentSize);

                if (onLateResize != null) onLateResize(prevSize, currentSize);
            }
        }

        private bool HasUISizeChanged()
        {
            // A zero-sized rect never counts as a change; otherwise either side changing does.
            return myRectTransform.rect.width != 0
                   && myRectTransform.rect.height != 0
                   && (currentSize.width != myRectTransform.rect.width
                   || currentSize.height != myRectTransform.rect.height);
        }

        /// <summary>
        /// OnLateResize subscribers are invoked after the late subclass hook on each size change.
        /// </summary>
        public event OnStudioUIBehaviorSizeEvent OnLateResize
        {
            add { onLateResize += value; }
            remove { onLateResize -= value; }
        }
    }
}
