/*
 * Abstract asset interface that saves and loads a solution's project file and finds the path of
 * the file already stored.
 */
using UnityEngine;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    public abstract class SourcePersistorProjectFile : ScriptableObject
    {
        public abstract bool Save(Solution solution, ProjectFile projectFile);
        public abstract ProjectFile Load(Solution solution);
        public abstract string LookupProjectFile(Solution solution);
    }
}
