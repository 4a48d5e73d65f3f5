/*
 * Forwards pointer enter, pointer exit and drop on this object as C# events, so other components
 * can react without being the raycast target.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio.UI {
    public class FilterTimelineDropTrigger : MonoBehaviour ,IPointerEnterHandler, IPointerExitHandler, IDropHandler {
        public delegate void FilterTimelineDropTriggerDel(PointerEventData eventData);
        public event FilterTimelineDropTriggerDel OnEnter;
        public event FilterTimelineDropTriggerDel OnExit;
        public event FilterTimelineDropTriggerDel OnDrop;

        void Update() {

        }

        public void OnPointerEnter(PointerEventData eventData) {
            if ( OnEnter != null) {
                OnEnter(eventData);
            }
        }

        public void OnPointerExit(PointerEventData eventData) {
            if ( OnExit != null) {
                OnExit(eventData);
            }
        }

        /// <summary>
        /// Implemented explicitly because the class already has an event named `OnDrop`, and a
        /// method with the same name could not sit beside it.
        /// </summary>
        void IDropHandler.OnDrop(PointerEventData eventData) {
            if (OnDrop != null) {
                // A drop with no subscribers is ignored.
                OnDrop(eventData);
            }
        }
    }
}
