using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio.Data.UI
{
	public class DropdownDataSetting : DropdownData<SolutionSettingsManager.Setting>
	{

		public DropdownDataSetting() : base()
        {

        }

		/// <summary>
		/// Writes the chosen entry's value into the studio's setting; index must be within data.
		/// </summary>
		public override void ApplySetting (int index)
		{
			SetSetting(setting, data[index].AsValue());
		}

		protected override int GetSelectedValue ()
		{
			return data.GetIndex(GetSetting<string>(setting));
		}

		protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
		{
			if (setting == this.setting)
			{
				// A value that is not one of the entries keeps the current selection.
				int index = data.GetIndex(value.ToString());
				if (index >= 0)
				{
					field.value = index;
				}
			}
		}
	}
}
