/*
 * Shows a colour panel that either applies a preset swatch or samples the palette texture under
 * the mouse, and reports each colour through the OnColorChange callback. Callers open it with
 * ShowPanel, which stores the callbacks, places the panel and collapses it to its short height.
 * Pixel sampling in Update runs only while the panel is expanded and the left button is held over
 * the image. HidePanel clears both callbacks and deactivates the object, so a new ShowPanel is
 * needed before the next pick.
 */
using System;
using Jalvorix.Smartsuit;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Studio
{
    public class ColorPicker : StudioPanel
    {

        /// <summary>
        /// Set in Awake to give other code a static handle; when more than one instance wakes, the
        /// last one wins.
        /// </summary>
        public static ColorPicker I;
        public ColorOption[] colorOptions;
        public ColorPickerEvent OnColorChange, OnColorSelect;

        public bool DebugAvaliable = false;
        public Image rawImg;
        public RectTransform picker;
       
        Image pickerImg;
        RectTransform imgRect;

        private bool sizemax = false;
        private bool opened = true;

        private void Awake()
        {
            I = this;
        }

        // Use this for initialization
        void Start()
        {
            base.Start();

            // Paints each swatch image with its option's colour, so what is shown matches what
            // SelectColor reports.
            foreach (ColorOption o in this.colorOptions)
            {
                o.img.color = o.color;
            }

            imgRect = rawImg.GetComponent<RectTransform>();
            pickerImg = picker.GetComponent<Image>();
            HidePanel();
        }

        // Update is called once per frame
        void Update()
        {
            if (!opened) return;
            if (DebugAvaliable)
            {
                if (Input.GetKeyDown(KeyCode.P))
                {
                    if (sizemax) MinifyPanel();
                    else ExpandPanel();
                }
            }

            // Sampling needs the expanded state (sizemax), which ExpandPanel sets and MinifyPanel
            // clears.
            if (Input.GetMouseButton(0) && sizemax)
            {
                if (!RectTransformUtility.RectangleContainsScreenPoint(imgRect, Input.mousePosition)) return;
                Vector2 localPos;
                if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(imgRect, Input.mousePosition, null, out localPos))
                {
                    return;
                }
                Debug.Log(localPos);

                // The local point is measured from the rect's pivot, so subtracting rect.x and
                // rect.y (the lower-left corner) gives an offset from the corner, which is then
                // scaled to texture pixels. Example: a 200-wide rect centred on its pivot (rect.x
                // = -100), localPos.x = 50 and a 256-wide texture give (150 * 256) / 200 = 192.
                Texture2D tex = rawImg.sprite.texture;

                // Mathf.Clamp takes (value, min, max): the sampled pixel stays inside the texture.
                int px = Mathf.Clamp((int)(((localPos.x - imgRect.rect.x) * tex.width) / imgRect.rect.width), 0, tex.width - 1);
                int py = Mathf.Clamp((int)(((localPos.y - imgRect.rect.y) * tex.height) / imgRect.rect.height), 0, tex.height - 1);
                Debug.Log(px + ", " + py);

                Color col = tex.GetPixel(px,py);

                picker.transform.position = Input.mousePosition;
                // The marker takes the inverse of the sampled colour, so red (1,0,0) gives cyan
                // (0,1,1) and the marker contrasts with the pixel beneath it.
                pickerImg.color = new Color(1 - col.r, 1 - col.g, 1 - col.b);

                OnColorChange.Invoke(col);
            }
        }

        /// <summary>
        /// Reports a preset colour through OnColorChange, then hides the panel, which also drops
        /// the callbacks.
        /// </summary>
        public void SelectColor(int index)
        {
            OnColorChange.Invoke(colorOptions[index].color);
            HidePanel(true);
        }


        public void ShowPanel(RectTransform place, ColorPickerEvent OnChange, ColorPickerEvent OnDone = null)
        {
            base.ShowPanel();
            MinifyPanel();
            opened = true;
            OnColorChange = OnChange;
            OnColorSelect = OnDone;
            transform.position = place.transform.position;
        }

        public void ExpandPanel()
        {
            RectTransform rt = this.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, 310);
            sizemax = true;
        }

        public void MinifyPanel()
        {
            RectTransform rt = this.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, 32);
            sizemax = false;
        }

        public override void HidePanel(bool force = true)
        {
            base.HidePanel();
            MinifyPanel();
            OnColorChange = null;
            OnColorSelect = null;
            this.gameObject.SetActive(false);
        }


        /// <summary>
        /// Drops alpha and writes the 8-bit RGB channels as uppercase hex: BitConverter gives
        /// "FF-00-00" for pure red, and removing the dashes returns "#FF0000".
        /// </summary>
        public static string HexOfColor(Color color)
        {
            Color32 c32 = color;
            return "#" + BitConverter.ToString(new byte[3] { c32.r, c32.g, c32.b }).Replace("-", String.Empty);
        }



    }

    public delegate void ColorPickerEvent(Color color);

    [Serializable]
    public class ColorOption
    {
        public Image img;
        public Color color;
    }
}
