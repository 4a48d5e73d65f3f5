/*
 * Binds a dropdown to a memory setting of IValuable entries. Applying an index stores that entry,
 * and change notifications for the same setting select the matching entry.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Smartsuit.Studio;

namespace Jalvorix.Smartsuit.Studio.Data.UI
{
	public class DropdownDataMemorySetting : DropdownData<MemoryBehavior.StudioMemorySetting>
	{

		public DropdownDataMemorySetting() : base()
        {

        }

		public override void ApplySetting (int index)
		{
			MemoryBehavior.SetMemorySetting<IValuable>(setting, data[index]);

		}

		
		protected override int GetSelectedValue ()
		{
			// Empty data yields -1 before data[0] could be read.
			if (data.Count > 0)
			{
				return data.GetIndex(MemoryBehavior.GetMemorySetting<IValuable>(setting, data[0]));
			}
			return -1;
		}

		protected override void OnMemorySettingChange(MemoryBehavior.StudioMemorySetting setting, object value)
		{
			if (setting == this.setting)
			{
				IValuable valuable = value as IValuable;
				for (int x = 0; x < data.Count; x++)
				{
					// Both sides are interface-typed, so == compares references, and an equal but
					// distinct object selects nothing.
					if (data[x] == valuable)
					{
						field.value = x;
						break;
					}
				}
			}
		}
	}
}
