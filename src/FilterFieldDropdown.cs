/*
 * Edits an integer filter member through a Dropdown, where the member's value is the index of the
 * selected option.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

public class FilterFieldDropdown : FilterFieldAbstract<int, FilterField>
{
    public Dropdown dropdown;
    
    public override int GetValue()
    {
        return (int)field.info.GetValue(filter);
    }

    protected override bool AreValuesDifferent(int first, int second)
    {
        return first != second;
    }

    protected override void Filter_OnChange()
    {
        // Options are added only while the list is empty, so the labels from field.attr.Options
        // are loaded once, on the first change notification.
        if (dropdown.options.Count == 0)
        {
            var options = new List<Dropdown.OptionData>();
            foreach (var option in field.attr.Options)
            {
                options.Add(new Dropdown.OptionData(option));
            }
            dropdown.AddOptions(options);
        }
		dropdown.value = GetValue();
    }

    protected override int GetParsableValue()
    {
        return dropdown.value;
    }

    protected override void UpdateValue()
    {
        dropdown.value = GetParsableValue();
        // The command carries the selected option's index as the new value.
        CommandManager.Execute(new CommandFilterField(filter, field, GetParsableValue()));
    }
}
