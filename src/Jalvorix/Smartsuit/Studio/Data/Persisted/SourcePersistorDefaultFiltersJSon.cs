/*
 * Keeps the default live filters as JSON in PlayerPrefs under the "defaultLiveFilters" key. Load
 * writes the stored values into the object it is passed instead of returning a new one. It returns
 * false when nothing was ever saved or when parsing throws.
 */
using UnityEngine;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Usb;
using System;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    [CreateAssetMenu(fileName = "PersistorDefaultLiveFiltersJSon.Asset", menuName = "Studio/Persistors/Default live filters json", order = 2)]
    public class SourcePersistorDefaultFiltersJSon : SourcePersistorDefaultFilters
    {
        public override bool Save(FiltersStaticList filters)
        {
            PlayerPrefs.SetString("defaultLiveFilters", JsonUtility.ToJson(filters));
            return true;
        }

        public override bool Load(FiltersStaticList filters)
        {
            try
            {
                if (PlayerPrefs.HasKey("defaultLiveFilters"))
                {
                    // FromJsonOverwrite sets only the fields present in the stored JSON; fields
                    // missing from older saved data keep the values the object already had.
                    JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString("defaultLiveFilters", String.Empty), filters);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception EX)
            {
                Debug.LogError("Failed to load default live filters from : " + PlayerPrefs.GetString("defaultLiveFilters", String.Empty) + "\n" + EX.Message + "\n" + EX.StackTrace);
                return false;
            }
        }
    }
}
