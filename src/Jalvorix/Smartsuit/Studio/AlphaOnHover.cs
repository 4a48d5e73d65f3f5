/*
 * Fades the first Text and the first Image found in this object or its children between two alpha
 * levels on pointer enter and exit. Each is set to white with alpha equal to the IntVariable value
 * divided by 255, so 204 gives 0.8. Either component may be absent.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
    public class AlphaOnHover :
        MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler
    {

        public IntVariable normalAlpha;
        public IntVariable hoverAlpha;

        private Text childText;
        private Image childImage;

        // Use this for initialization
        void Start()
        {
            childText = GetComponentInChildren<Text>();
            childImage = GetComponentInChildren<Image>();

        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Unity's implicit bool check skips a component that is missing or destroyed.
            if (childText)
            {
                childText.color = new Color(1, 1, 1, hoverAlpha.Value / 255f);

            }
            if (childImage)
            {
                childImage.color = new Color(1, 1, 1, hoverAlpha.Value / 255f);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (childText)
            {
                childText.color = new Color(1, 1, 1, normalAlpha.Value / 255f);
            }
            if (childImage)
            {
                childImage.color = new Color(1, 1, 1, normalAlpha.Value / 255f);
            }
        }
    }
}
