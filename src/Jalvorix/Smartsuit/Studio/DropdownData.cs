using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Jalvorix.Smartsuit.Studio
{
	[RequireComponent(typeof(StudioDropdown))]
	public abstract class DropdownData<T> : StudioBehavior
	{
		protected StudioDropdown field;

		abstract protected int GetSelectedValue();

		public string defaultValue;
		public StudioData data;
		public T setting;
		public bool onValueChanged = true;

		public bool resetOnDataChange = true;

		public GenericAction[] onChange;

		new protected void Start()
		{
			base.Start();
			field = GetComponent<StudioDropdown>();

			// Options are filled before the index is set, so GetSelectedValue lands in range. The
			// listener is added last, so this first index does not call ApplySetting.
			Data_OnDataChange();

			field.value = GetSelectedValue();

			data.OnDataChange += Data_OnDataChange;

			if (onValueChanged)
			{
				field.onValueChanged.AddListener(ApplySettingInternal);
			}
		}

		// The data outlives the dropdown (an asset), so a destroyed dropdown no longer applies its changes.
		new protected void OnDestroy()
		{
			base.OnDestroy();
			data.OnDataChange -= Data_OnDataChange;
		}

		void Data_OnDataChange()
		{
			field.ClearOptions();

			var items = new List<Dropdown.OptionData>();

			for (var i = 0; i < data.Count; i++)
			{
				items.Add(new Dropdown.OptionData(data[i].AsValue()));
			}

			field.AddOptions(items);

			// ClearOptions set the index to 0 with no event, so onValueChanged is raised here and
			// ApplySetting runs from a data change (not in Start, before the listener is added).
			if (resetOnDataChange)
			{
				if (items.Count > 0)
				{
					field.onValueChanged.Invoke(0);
				}
			}
			else
			{
				//check if value out of range and set new one
				if (field.value >= items.Count)
				{
					// With 5 options and index 4, shrinking to 3 options gives index 2.
					field.value = items.Count - 1;
				}
			}
		}

		//Gets called when the dropdown value changes.
		//Call the actual applysetting and invoke onchange
		void ApplySettingInternal(int index)
		{
			ApplySetting(index);

			// Actions run after ApplySetting, in array order.
			foreach (var changeAction in onChange)
			{
				changeAction.Execute();
			}
		}

		public abstract void ApplySetting(int index);
	}
}
