using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// A body profile shown as a head in the profile's colour with its name. Dragging a draggable
    /// head moves a copy (dragHead) that a project row or the new-project area takes when it is
    /// dropped on them; a copy dropped elsewhere is destroyed.
    /// </summary>
    public class ProfileHead : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public static ProfileHead dragHead;
        public BodyModel profile;
        public bool droppedOK;

        public Image image;
        public Text nameTxt;

        bool draggable;
        Action<ProfileHead> onClick;

        public void Init(BodyModel profile, bool draggable)
        {
            this.profile = profile;
            this.draggable = draggable;
            image.color = profile._Color;
            nameTxt.text = profile.name;
        }

        /// <summary>
        /// A small head shows only the first letters of the name.
        /// </summary>
        public void SetSizeAndText(Vector2 size, int letters, int fontSize)
        {
            GetComponent<RectTransform>().sizeDelta = size;
            nameTxt.text = profile.name.Substring(0, Mathf.Min(letters, profile.name.Length));
            nameTxt.fontSize = fontSize;
        }

        public void OverrideOnClick(Action<ProfileHead> action)
        {
            onClick = action;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onClick != null)
            {
                onClick(this);
            }
            else
            {
                BodyDimensionsPanel.I.ShowPanel(profile, false);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!draggable)
            {
                return;
            }
            dragHead = Instantiate(this, transform.root);
            dragHead.draggable = false;
            dragHead.droppedOK = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (dragHead)
            {
                dragHead.transform.position = eventData.position;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // The drop target runs first and sets droppedOK when it took the head.
            if (dragHead && !dragHead.droppedOK)
            {
                Destroy(dragHead.gameObject);
            }
            dragHead = null;
        }
    }
}
