/*
 * Makes a button on a dropdown item select that item's index when clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio.Data.UI
{
    public class DropdownItemButton : DropdownItemExtension
    {
        public Button button;

        public DropdownItemButton()
        {

        }

        protected override void ItemStart()
        {
            button.onClick.AddListener(OnClick);
        }

        void OnClick()
        {
            int index = GetIndex();
            // Unity's Dropdown only raises onValueChanged when the value actually changes, so
            // clicking the already selected item invokes the event by hand to re-apply the choice.
            if (Dropdown.value == index)
            {
                Dropdown.onValueChanged.Invoke(GetIndex());
            }
            else
            {
                Dropdown.value = index;
            }
        }
    }
}
