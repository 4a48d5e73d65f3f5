/*
 * Binds a dropdown to a string variable. Picking entry i writes that entry's value into the
 * variable, and a change to the variable moves the dropdown to the first entry whose value equals
 * it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using Jalvorix.Studio;
using Jalvorix.Smartsuit.Studio;

public class DropdownDataStringVariable : DropdownData<StringVariable>
{

    public DropdownDataStringVariable() : base()
    {

    }


    protected void Start()
    {
        base.Start();
        setting.OnChange.AddListener(OnVariablechanged);
    }

    void OnVariablechanged(string value)
    {
        // If no entry matches, the dropdown keeps its current index.
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i].AsValue() == setting.Value)
            {
                field.value = i;
                break;
            }
        }
    }

    public override void ApplySetting(int index)
    {
        setting.Value = data[index].AsValue();
    }


    protected override int GetSelectedValue()
    {
        return data.GetIndex(setting.Value);
    }
}
