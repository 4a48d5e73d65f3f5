/*
 * Styles the horizontal handle of a StudioKeyFrame. While the handle is hovered or dragged, it
 * calls MouseManager.I.SetHorizontalGrab each frame. Its image takes selectedColor whenever its
 * parent key is StudioKeyFrame.selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public partial class StudioKeyFrameHorizontalHandle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {

		StudioKeyFrame keyFrame;

		Image img;

		bool hovering;
		bool dragging;
		public Color normalColor, selectedColor;

		public StudioKeyFrameHorizontalHandle()
		{
			normalColor = Color.white;
			selectedColor = Color.white;
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			hovering = true;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			hovering = false;
		}

		void Start()
		{
			keyFrame=GetComponentInParent<StudioKeyFrame>();
			img = GetComponent<Image>();
		}


        public void Handler_OnEndDragHandler(PointerEventData eventData)
        {
			dragging = false;
        }

		/// <summary>
		/// The dragging flag keeps the grab cursor after the pointer leaves the handle, until the
		/// end-drag callback clears it.
		/// </summary>
		public void Handler_OnBeginDragHandler(PointerEventData eventData)
		{
			dragging = true;
		}

        void Update()
		{
			if (hovering || dragging)
			{
				MouseManager.I.SetHorizontalGrab();
			}
			if (keyFrame)
			{
				img.color = StudioKeyFrame.selected != keyFrame ? normalColor : selectedColor;
			}
		}
    }
}
