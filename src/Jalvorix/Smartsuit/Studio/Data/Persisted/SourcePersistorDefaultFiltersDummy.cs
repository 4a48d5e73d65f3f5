/*
 * Filter persistor that stores nothing. Both calls report success and leave the given list as it
 * is, so Load returns true even though no values were read.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    [CreateAssetMenu(fileName = "PersistorDefaultLiveFiltersDummy.Asset", menuName = "Studio/Persistors/Default live filters dummy", order = 2)]
    public class SourcePersistorDefaultFiltersDummy : SourcePersistorDefaultFilters
    {
        public override bool Load(FiltersStaticList filters)
        {
            return true;
        }

        public override bool Save(FiltersStaticList filters)
        {
            return true;
        }
    }
}
