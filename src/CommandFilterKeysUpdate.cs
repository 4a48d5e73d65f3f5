/*
 * Undoable command that replaces every key on one filter curve. The constructor converts the
 * incoming studio keyframes to bezier frames and snapshots the curve's current keys. Do and Undo
 * clear the curve and refill it from the new or old list, then save the actor and mark the filter
 * dirty.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CommandFilterKeysUpdate : CommandAbstract
{
    private Filter filter;
    private List<BezierFrame> oldKeys;
    private int curveIndex;
    private List<BezierFrame> newKeys;

    public CommandFilterKeysUpdate(Filter filter, int curveIndex, IEnumerable<StudioKeyFrame> newKeys)
    {
        oldKeys = new List<BezierFrame>();
        this.newKeys = new List<BezierFrame>();
        this.filter = filter;
        this.curveIndex = curveIndex;

        foreach (StudioKeyFrame key in newKeys)
        {
            this.newKeys.Add(BezierFrame.FromKeyFrame(key.RelativeFrame));
        }
        // The old keys must be captured here, before Do clears the curve.
        foreach (BezierFrame key in filter.curves[curveIndex].keys)
        {
            oldKeys.Add(key);
        }
    }

    /// <summary>
    /// Do does not notify change listeners; only Redo and Undo call NotifyChange.
    /// </summary>
    protected override void DoInternal()
    {
        StudioCurve curve = filter.curves[curveIndex];
        curve.Clear();
        foreach (BezierFrame key in newKeys)
        {
            filter.curves[curveIndex].Add(key);
        }
        filter.FilteredActor.Save();
        filter.MarkDirty();
    }

    protected override void RedoInternal()
    {
        Do();
        filter.NotifyChange();
    }

    protected override void UndoInternal()
    {
        StudioCurve curve = filter.curves[curveIndex];
        curve.Clear();
        foreach (BezierFrame key in oldKeys)
        {
            filter.curves[curveIndex].Add(key);
        }
        filter.FilteredActor.Save();
        filter.MarkDirty();
        filter.NotifyChange();
    }


}
