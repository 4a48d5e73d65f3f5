/*
 * Dropdown over plain ints that only stores the last applied index in a field, starting at 0, and
 * reports it back as the selection.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Smartsuit.Studio;

namespace Jalvorix.Smartsuit.Studio.Data.UI
{
	public class DropdownDataBasic : DropdownData<int>
	{
        private int selectedValue = 0;

		public DropdownDataBasic() : base()
        {
            
        }

		public override void ApplySetting (int index)
		{
            selectedValue = index;
        }

        protected override int GetSelectedValue()
        {
            return selectedValue;
        }
	}
}
