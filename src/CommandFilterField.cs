/*
 * Undoable command that writes one filter field by reflection. Do sets the new value. Redo repeats
 * that and then marks and notifies the filter. Undo restores the old value the same way.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;

public class CommandFilterField : CommandAbstract
{
    private Filter filter;
    private FilterField Field;
    private object newValue;
    private object oldValue;

    /// <summary>
    /// This overload reads the old value from the field right now, so it must be built before the
    /// field changes.
    /// </summary>
    public CommandFilterField(Filter filter, FilterField field, object newValue)
    {
        this.filter = filter;
        Field = field;
        oldValue = field.info.GetValue(filter);
        this.newValue = newValue;
    }

    public CommandFilterField(Filter filter, FilterField field, object newValue, object oldValue)
    {
        this.filter = filter;
        Field = field;
        this.oldValue = oldValue;
        this.newValue = newValue;
    }

    protected override void DoInternal()
    {
        Field.info.SetValue(filter, newValue);
    }

    protected override void RedoInternal()
    {
        Do();
        filter.MarkDirty();
        filter.NotifyChange();
    }

    protected override void UndoInternal()
    {
        Field.info.SetValue(filter, oldValue);
        filter.MarkDirty();
        filter.NotifyChange();
    }
}
