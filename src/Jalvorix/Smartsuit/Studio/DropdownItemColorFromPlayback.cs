/*
 * Colours an image by playback suit. On a dropdown item it shows the profile colour of the suit at
 * that item's index. On the dropdown itself it follows the current value every LateUpdate.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Studio;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Data.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class DropdownItemColorFromPlayback : DropdownItemExtension
    {
        public Image img;
        public Color noSuitColor = Colors.LightGrey;

        public DropdownItemColorFromPlayback() : base()
        {

        }

        protected override void ItemStart()
        {
            ApplyColor(GetIndex());
        }

        protected override void DropdownStart()
        {
            ApplyColor(Dropdown.value);
        }

        void LateUpdate()
        {
            if (IsDropdown)
            {
                ApplyColor(Dropdown.value);
            }
        }

        private void ApplyColor(int index)
        {
            // An index past the end of the suit list, or -1, gets noSuitColor. For example, with
            // two suits, index 2 meets Count <= index and gets noSuitColor.
            if (StudioBehavior.PlaybackAliveSuits.Count <= index || index == -1)
            {
                img.color = noSuitColor;
            }
            else
            {
                img.color = StudioBehavior.PlaybackAliveSuits[index].dimensions.ProfileColor;
            }

        }
    }
}
