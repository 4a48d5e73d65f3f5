/*
 * Forwards right-button releases on this area to the first entry of ExplorerRow.rows; other
 * buttons are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio
{
    public class ExplorerScroller : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Left empty on purpose: Unity's event system sends OnPointerUp only to objects that also
        /// handle the press.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                ExplorerRow.rows[0].OnPointerUp(eventData);
            }
        }
    }
}
