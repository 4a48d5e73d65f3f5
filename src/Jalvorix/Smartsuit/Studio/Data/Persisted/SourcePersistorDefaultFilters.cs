/*
 * Abstract asset interface that saves a filter list or loads stored values into an existing one.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    public abstract class SourcePersistorDefaultFilters : ScriptableObject
    {
        public abstract bool Save(FiltersStaticList filters);
        public abstract bool Load(FiltersStaticList filters);
    }
}
