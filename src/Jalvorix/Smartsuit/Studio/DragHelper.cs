/*
 * Passes drag events on this element to the panel's helper, which turns the avatar's target
 * rotation.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio
{
    public class DragHelper : MonoBehaviour, IDragHandler
    {
        public BodyDimensionsPanel panel;
        public void OnDrag(PointerEventData eventData)
        {
            panel.helper.RotateDrag(eventData);
        }
    }
}
