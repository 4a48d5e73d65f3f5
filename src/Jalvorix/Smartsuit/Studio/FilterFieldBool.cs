/*
 * Binds a bool filter member to a Toggle. Filter changes set the toggle, and a toggle state that
 * differs from the filter is applied through a CommandFilterField.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class FilterFieldBool : FilterFieldAbstract<bool, FilterField>
    {
        public Toggle toggle;

        protected sealed override void Filter_OnChange()
        {
            toggle.isOn = GetValue();
        } 
        public override bool GetValue()
        {
            return (bool)field.info.GetValue(filter);
        }

        protected override void UpdateValue()
        {
            // The toggle state is passed as the new value.
            CommandManager.Execute(new CommandFilterField(filter, field, GetParsableValue()));
        }

        protected override bool GetParsableValue()
        {
            return toggle.isOn;
        }

        protected override bool AreValuesDifferent(bool first, bool second)
        {
            return first != second;
        }
    }
}
