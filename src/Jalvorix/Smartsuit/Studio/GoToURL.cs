/*
 * Opens the address in url through Application.OpenURL when the button is clicked, and while the
 * pointer is over it asks MouseManager.I.SetPointer every frame, passing enter and exit events on
 * to the required Button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace Jalvorix.Smartsuit.Studio
{   
    [RequireComponent(typeof(Button))]
    public class GoToURL : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public string url;
        private bool hovering;

        private Button btn;

        void Start()
        {
            btn = GetComponent<Button>();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            hovering = true;
            btn.OnPointerEnter(eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            hovering = false;
            btn.OnPointerExit(eventData);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OpenURL();
        }

        /// <summary>
        /// Runs after the frame's Update calls, so the pointer request repeats each frame the hover
        /// flag stays set between enter and exit.
        /// </summary>
        void LateUpdate()
        {
            if (hovering)
                MouseManager.I.SetPointer();
        }

        public void OpenURL()
        {
            Application.OpenURL(url);
        }
    }
}
