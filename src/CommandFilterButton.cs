/*
 * Undoable command that swaps a filter's whole state between two snapshot filters. Undo copies
 * every reflected field and the curves from the before filter, and redo copies them from the after
 * filter. Both then save the actor, mark the filter dirty and notify listeners.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using System.Collections.Generic;
using UnityEngine;

public class CommandFilterButton : CommandAbstract
{
	private Filter filter;
	private int curveIndex;
	private Filter beforeFilter;
	private Filter afterFilter;
	private List<BezierFrame> oldKeys = new List<BezierFrame>();
	private List<BezierFrame> newKeys = new List<BezierFrame>();

    public CommandFilterButton(Filter filter, int curveIndex, Filter beforeFilter, Filter afterFilter)
	{
		this.filter = filter;
		this.curveIndex = curveIndex;
		this.beforeFilter = beforeFilter;
		this.afterFilter = afterFilter;
	}

    /// <summary>
    /// Executing this command changes nothing; the filter takes a snapshot's values only on a later
    /// undo or redo.
    /// </summary>
    protected override void DoInternal()
    {
    }

    protected override void RedoInternal()
    {
        foreach (FilterField field in filter.Fields)
        {
            field.info.SetValue(filter, field.info.GetValue(afterFilter));
        }
		filter.curves = afterFilter.curves;

        filter.FilteredActor.Save();
        filter.MarkDirty();
        filter.NotifyChange();
	}

    protected override void UndoInternal()
    {
        foreach (FilterField field in filter.Fields)
        {
            field.info.SetValue(filter, field.info.GetValue(beforeFilter));
        }
	    filter.curves = beforeFilter.curves;

        filter.FilteredActor.Save();
        filter.MarkDirty();
        filter.NotifyChange();
	}
}
