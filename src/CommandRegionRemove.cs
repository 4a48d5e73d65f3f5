/*
 * Undoable command that takes a region out of a meta file's region list. Do removes it in memory
 * only. Redo repeats the removal and saves RawPlayback.currentMetaFile to the recording's meta
 * path. Undo appends the region back at the end of the list, not at its former index, then saves.
 */
using Jalvorix.Smartsuit.Studio;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Smartsuit;

public class CommandRegionRemove : CommandAbstract
{

    private RecInfo rec;
    private Jalvorix.Studio.RecMetaFile metafile;
    private Jalvorix.Studio.RecRegion region;
    float oldStart;
    float oldEnd;
    float newStart;
    float newEnd;

    public CommandRegionRemove(RecInfo rec, Jalvorix.Studio.RecMetaFile metafile, Jalvorix.Studio.RecRegion region)
    {
        this.rec = rec;
        this.region = region;
        this.metafile = metafile;
    }

    protected override void DoInternal()
    {
        metafile.regions.Remove(region);
    }

    protected override void RedoInternal()
    {
        Do();
        StoreWarehouse.Get<StoreRecMetaFile>().Save(rec.MetafilePath, RawPlayback.currentMetaFile);
    }

    protected override void UndoInternal()
    {
        metafile.regions.Add(region);
        StoreWarehouse.Get<StoreRecMetaFile>().Save(rec.MetafilePath, RawPlayback.currentMetaFile);
    }


}
