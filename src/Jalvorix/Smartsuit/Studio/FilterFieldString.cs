/*
 * Binds a string filter member to an InputField and shows a null member as empty text.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class FilterFieldString : FilterFieldAbstract<string, FilterField>
    {
		protected override void Filter_OnChange()
		{
			input.text = GetValue().ToString();
		}
        public InputField input;

		
        /// <summary>
        /// Runs the shared setup first, then fills the field and replaces the title with
        /// field.attr.Title instead of field.Title.
        /// </summary>
        private void Start()
        {
            base.Start();
            if (filter == null)
                return;
            input.text = GetValue().ToString();
            title.text = field.attr.Title;
        }

        public override string GetValue()
        {
            if (field.info.GetValue(filter) == null)
                return string.Empty;
            return (string) field.info.GetValue(filter);
        }

        protected override void UpdateValue()
        {
            CommandManager.Execute(new CommandFilterField(filter, field, GetParsableValue()));
        }

        protected override string GetParsableValue()
        {
            return input.text;
        }

        protected override bool AreValuesDifferent(string first, string second)
        {
            // String != compares contents, so retyping the same text does not count as a change.
            return first != second;
        }
    }
}
