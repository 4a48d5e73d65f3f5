/*
 * Abstract asset interface that saves and loads studio settings at a solutions path and creates a
 * new solution entry inside those settings.
 */
using UnityEngine;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    public abstract class SourcePersistorSolution : ScriptableObject
    {
        public abstract bool Save(string solutionsPath, StudioSettings settings);
        public abstract StudioSettings Load(string solutionsPath);
        public abstract Solution CreateSolution(string solutionsPath, string fullpath, StudioSettings settings);
    }
}
