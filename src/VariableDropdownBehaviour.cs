/*
 * Two-way link between a dropdown and an enum variable. Start fills the options from the entry
 * list's display texts. While the dropdown is not focused, Update moves it to the entry for the
 * variable's value. User picks are mapped back to an enum index and written to the variable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(StudioDropdown))]
public class VariableDropdownBehaviour : MonoBehaviour
{
    public DropdownEntries entries;
    public VariableEnum variable;

    private StudioDropdown dropdown;

    private void Start()
    {
       if (!variable)
        {
            Debug.LogError("Missing variable reference " + name);
            enabled = false;
            return;
        }

        dropdown = GetComponent<StudioDropdown>();

        dropdown.ClearOptions();

        List<Dropdown.OptionData> list = new List<Dropdown.OptionData>();

        for (int i = 0; i < entries.Count(); i++)
        {
            list.Add(new Dropdown.OptionData(entries.GetEntryDisplay(i)));
        }

        dropdown.AddOptions(list);

        // RemoveAllListeners clears only runtime listeners, not those set up in the inspector.
        dropdown.onValueChanged.RemoveAllListeners();
        dropdown.onValueChanged.AddListener(OnDropdownValueChanged);
    }

    private void Update()
    {
        if (!dropdown.isFocused)
        {
            dropdown.value = entries.GetEntryIndex(variable.GetValue());
        }
    }

    private void OnDropdownValueChanged(int index)
    {
        if (dropdown.interactable)
        {
            variable.SetValue(entries.GetEnumIndex(index));
        }
    }

    private void OnDestroy()
    {
        // ReferenceEquals bypasses Unity's overloaded null check. The dropdown stays unassigned
        // when Start returns early.
        if (!ReferenceEquals(dropdown, null))
        {
            dropdown.onValueChanged.RemoveListener(OnDropdownValueChanged);
        }
    }
}
