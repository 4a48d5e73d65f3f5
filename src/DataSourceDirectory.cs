/*
 * Data source of directory entries, each reporting its full path as its value; Init sets nothing
 * up.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Studio;
using UnityEngine;

public class DataSourceDirectory : StudioDataSource<DirectoryEntry>
{
    public override void Init()
    {
    }
}

public class DirectoryEntry : IValuable
{
    public string fullpath;
    public bool isFile;

    public string AsValue()
    {
        return fullpath;
    }
}
