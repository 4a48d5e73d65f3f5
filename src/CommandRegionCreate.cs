/*
 * Undoable command for adding a region to a meta file's region list. Redo calls Do, appends the
 * region and saves RawPlayback.currentMetaFile to the recording's meta path. Undo removes the
 * region and saves the same way.
 */
using Jalvorix.Smartsuit.Studio;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Smartsuit;

public class CommandRegionCreate : CommandAbstract
{

    System.Action OnUndoAction;
    System.Action OnRedoAction;
    System.Action OnUndoOrRedoAction;
    private RecInfo rec;
    private Jalvorix.Studio.RecMetaFile metafile;
    private Jalvorix.Studio.RecRegion region;
    float oldStart;
    float oldEnd;
    float newStart;
    float newEnd;

    public CommandRegionCreate(RecInfo rec, Jalvorix.Studio.RecMetaFile metafile, Jalvorix.Studio.RecRegion region)
    {
        this.rec = rec;
        this.region = region;
        this.metafile = metafile;
    }

    /// <summary>
    /// Empty, so Do leaves the list unchanged; the region enters the list only in RedoInternal.
    /// </summary>
    protected override void DoInternal()
    {
    }

    protected override void RedoInternal()
    {
        Do();
        metafile.regions.Add(region);
        StoreWarehouse.Get<StoreRecMetaFile>().Save(rec.MetafilePath, RawPlayback.currentMetaFile);
    }

    protected override void UndoInternal()
    {
        metafile.regions.Remove(region);
        StoreWarehouse.Get<StoreRecMetaFile>().Save(rec.MetafilePath, RawPlayback.currentMetaFile);
    }


}
