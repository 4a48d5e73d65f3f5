/*
 * Undoable command that moves a recording region's start and end times between a new pair and an
 * old pair given by the caller. Do only changes the region in memory. Redo and Undo also write
 * RawPlayback.currentMetaFile to the recording's meta path, so the region must live in that meta
 * file for the change to be saved.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Smartsuit;

public class CommandRegion : CommandAbstract
{

    private RecInfo rec;
    private Jalvorix.Studio.RecRegion region;
    float oldStart;
    float oldEnd;
    float newStart;
    float newEnd;

    public CommandRegion(RecInfo rec, Jalvorix.Studio.RecRegion region,float newStart, float newEnd, float oldStart, float oldEnd)
    {
        this.rec = rec;
        this.region = region;
        this.oldStart = oldStart;
        this.oldEnd = oldEnd;
        this.newStart = newStart;
        this.newEnd = newEnd;
    }

    protected override void DoInternal()
    {
        region.StartTime = newStart;
        region.EndTime = newEnd;
    }

    protected override void RedoInternal()
    {
        Do();
        StoreWarehouse.Get<StoreRecMetaFile>().Save(rec.MetafilePath, RawPlayback.currentMetaFile);
    }

    protected override void UndoInternal()
    {
        region.StartTime = oldStart;
        region.EndTime = oldEnd;
        StoreWarehouse.Get<StoreRecMetaFile>().Save(rec.MetafilePath, RawPlayback.currentMetaFile);
    }


}
