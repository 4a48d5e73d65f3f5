/*
 * Binds a float filter member to an InputField and applies typed numbers through
 * CommandFilterField.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class FilterFieldFloat : FilterFieldAbstract<float, FilterField>
    {
        public InputField input;

		
        protected sealed override void Filter_OnChange()
        {
            input.text = GetValue().ToString();
        }

        public override float GetValue()
        {
            return (float)field.info.GetValue(filter);
        }

        protected override void UpdateValue()
        {
            float value = GetParsableValue();
            // The field shows two decimals, but the command gets the full value: 1.234 shows as
            // 1.23 and is stored as 1.234.
            input.text = value.ToString("0.00");
            CommandManager.Execute(new CommandFilterField(filter, field, value));
        }

        protected override float GetParsableValue()
        {
            float parsed = GetValue();
            // Text that does not parse falls back to the filter's value, so SetValue sees no
            // difference and rewrites the field from the filter.
            if (float.TryParse(input.text, out parsed))
            {
                return parsed;
            }
            return GetValue();
        }

        protected override bool AreValuesDifferent(float first, float second)
        {
            return first != second;
        }
    }
}
