/*
 * Binds an int filter member to an InputField and applies typed whole numbers through
 * CommandFilterField.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class FilterFieldInt : FilterFieldAbstract<int, FilterField>
    {
        public InputField input;

        protected sealed override void Filter_OnChange()
        {
            input.text = GetValue().ToString();
        }

        public override int GetValue()
        {
            return (int)field.info.GetValue(filter);
        }

        protected override void UpdateValue()
        {
            CommandManager.Execute(new CommandFilterField(filter, field, GetParsableValue()));
            // Rewrites the text in parsed form after the command, so "007" becomes "7".
            input.text = GetParsableValue().ToString();
        }

        protected override int GetParsableValue()
        {
            int parsed = GetValue();
            // Unparsable text returns the filter's value, which SetValue treats as no change, and
            // the field is then restored.
            if (int.TryParse(input.text, out parsed))
            {
                return parsed;
            }
            return GetValue();
        }

        protected override bool AreValuesDifferent(int first, int second)
        {
            return first != second;
        }
    }
}
