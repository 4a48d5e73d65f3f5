/*
 * Abstract asset interface that saves a recording's meta file to a path and loads one back from a
 * path.
 */
using UnityEngine;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    public abstract class SourcePersistorMetaFile : ScriptableObject
    {
        public abstract bool Save(string path, RecMetaFile profile);
        public abstract RecMetaFile Load(string path);
    }
}
