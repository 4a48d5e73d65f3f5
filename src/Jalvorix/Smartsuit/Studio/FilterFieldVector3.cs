/*
 * Edits a Vector3 filter field through three text inputs, one per component. The current value is
 * read by reflection from the filter. Each input is parsed over that value, and the result is
 * applied through a CommandFilterField. The inputs are then rewritten to two decimals, and
 * TriggerChange is raised by hand.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	public class FilterFieldVector3 : FilterFieldAbstract<Vector3, FilterField>
	{
		public UnityEngine.UI.InputField inputX, inputY, inputZ;

		protected override sealed void Filter_OnChange()
		{
			Vector3 value = GetValue();

			inputX.text = value.x.ToString("0.00");
			inputY.text = value.y.ToString("0.00");
			inputZ.text = value.z.ToString("0.00");
		}

		protected void Start()
		{
			base.Start();

			if (filter == null)
			{
				return;
			}
		}

		public override Vector3 GetValue()
		{
			// The unboxing cast throws InvalidCastException if the reflected field does not hold a
			// Vector3.
			return (Vector3) field.info.GetValue(filter);
		}
		
		protected override void UpdateValue()
		{
			CommandManager.Execute(new CommandFilterField(filter, field, GetParsableValue()));

			// No network messages are triggered when setting filter values, so this needs to be done manually.
			ApplyVec3(GetParsableValue());
		}

		protected override Vector3 GetParsableValue()
		{
			// Start from the stored value so that any unparsable input keeps its current
			// component.
			Vector3 parsedValue = GetValue();

			// For example, "abc" in inputX with a stored x of 1.5 leaves x at 1.5.
			parsedValue.x = ParseFloat(inputX.text, parsedValue.x);
			parsedValue.y = ParseFloat(inputY.text, parsedValue.y);
			parsedValue.z = ParseFloat(inputZ.text, parsedValue.z);

			return parsedValue;
		}

		protected override bool AreValuesDifferent(Vector3 first, Vector3 second)
		{
			// Components are compared exactly, with no tolerance, so any float difference counts.
			return first.x != second.x || first.y != second.y || first.z != second.z;
		}

		private float ParseFloat(string txt, float defaultValue)
		{
			float value = defaultValue;
			bool success = float.TryParse(txt, out value);

			if (success == true)
			{
				return value;
			}

			return defaultValue;
		}

		private void ApplyVec3(Vector3 actVal)
		{
			inputX.text = actVal.x.ToString("0.00");
			inputY.text = actVal.y.ToString("0.00");
			inputZ.text = actVal.z.ToString("0.00");

			TriggerChange();
		}
	}
}
