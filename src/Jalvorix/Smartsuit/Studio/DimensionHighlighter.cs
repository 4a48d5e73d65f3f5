/*
 * Highlights one dimension row when hovered or focused: it brightens the label and the input
 * background and asks the panel's helper to show that dimension's indicator. The static
 * highlighted field lets only one row stay bright; in Update, a row that is highlighted but no
 * longer the current one fades. A focused field claims the highlight in Update whenever another
 * row holds it, while hover is ignored whenever any local panel field has focus.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    public class DimensionHighlighter :
        MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler {
        public BodyDimensionsPanel bodypanel;
        public BodyModel.Dimension dimension;
        public Image check;
        public BodyInputField field;

        /// <summary>
        /// Shared by all rows; it holds the row highlighted most recently.
        /// </summary>
        public static DimensionHighlighter highlighted;

        public IntVariable normalAlpha;
        public IntVariable highlightedAlpha;

        public string tip;
        public Text tipTarget;

        // Use this for initialization
        void Start()
        {
            if(field == null) {
                field = GetComponent<BodyInputField>();
            }

            labelText = GetComponentInChildren<Text>();
            // field must be set or present on this object, because its input's Image is faded.
            inputFieldImage = field.input.GetComponent<Image>();
        }

        void Update()
        {
            if (field.input.isFocused && highlighted != this)
            {
                SetHighlight();
            }

            if (isHighlighted && highlighted != this)
            {
                ClearFont();
            }
        }

        public void ClearHighlights()
        {
            bodypanel.helper.ClearIndicators();
        }

        private Text labelText;
        private Image inputFieldImage;

        private bool isHighlighted = false;

        public void OnPointerExit(PointerEventData eventData)
        {
            ClearFont();
        }

        public void ClearFont()
        {
            isHighlighted = false;
            // Alpha settings run from 0 to 255, so 64 gives about 0.25. The label turns white at
            // that alpha, while the input background keeps its own color.
            float alpha = normalAlpha.Value / 255f;
            labelText.color = new Color(1, 1, 1, alpha);
            Color inputFieldColor = inputFieldImage.color;
            inputFieldColor.a = alpha;
            inputFieldImage.color = inputFieldColor;
        }

        public void SetHighlight()
        {
            isHighlighted = true;
            highlighted = this;

            float alpha = highlightedAlpha.Value / 255f;
            labelText.color = new Color(1, 1, 1, alpha);
            Color inputFieldColor = inputFieldImage.color;
            inputFieldColor.a = alpha;
            inputFieldImage.color = inputFieldColor;

            bodypanel.helper.ShowIndicator(dimension);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!bodypanel.localInput.hasFocus())
            {
                SetHighlight();
            }
            // The tip text updates on hover even when a focused field keeps the highlight.
            if (tipTarget)
            {
                tipTarget.text = tip;
            }


        }
    }
}
