/*
 * Turns a press-and-hold on this element into a stream of drag events raised through
 * inspector-assigned UnityEvents. Pointer down starts tracking and raises the down and begin-drag
 * events. While the pointer is held, Update raises a fresh drag event every frame. Pointer up
 * stops tracking and raises end-drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Jalvorix.Smartsuit.Studio
{
    public partial class ZoomHandler : StudioBehavior, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        bool dragging;
        Vector3 previousPos;

        [System.Serializable]
        public class HandlerDel : UnityEvent<PointerEventData> { }
        public HandlerDel OnBeginDragHandler;
        public HandlerDel OnDragHandler;
        public HandlerDel OnEndDragHandler;
        public HandlerDel OnPointerDownHandler;


        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData)
        {

        }


        public void OnEndDrag(PointerEventData eventData)
        {

        }


        public void OnPointerDown(PointerEventData eventData)
        {
            dragging = true;
            previousPos = Input.mousePosition;
            OnPointerDownHandler.Invoke(eventData);
            OnBeginDragHandler.Invoke(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            dragging = false;
            OnEndDragHandler.Invoke(eventData);
        }
        void Update()
        {
            if (dragging)
            {
                PointerEventData test = new PointerEventData(EventSystem.current);
                // The delta is the mouse movement in screen pixels since the last frame, with z
                // dropped. A frame without movement still raises the event with a zero delta.
                test.delta = (Input.mousePosition - previousPos);
                previousPos = Input.mousePosition;
                OnDragHandler.Invoke(test);
            }

        }

    }
}
