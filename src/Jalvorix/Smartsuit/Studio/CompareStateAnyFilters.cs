/*
 * Checks the filters of the currently loaded playback meta file: either whether any filter exists
 * or, with findOnlyDirty, whether one still needs preprocessing. The subclass adds a second gate
 * on the advanced playback setting, which it caches at Start and refreshes on setting changes.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class CompareStateAnyFilters : CompareState
    {
        [SerializeField]
        bool findOnlyDirty;

        public override bool Pass()
        {
            // Needs a filter that is both preprocessable and dirty; no meta file or no such filter
            // gives false.
            if (findOnlyDirty)
            {
                if (RawPlayback.currentMetaFile == null) return false;

                foreach (var filter in RawPlayback.currentMetaFile.filters)
                {
                    if (filter.IsPreprocessable && filter.Dirty) return true;

                }
                return false;
            }
            else
            {
                return RawPlayback.currentMetaFile != null && RawPlayback.currentMetaFile.filters.Count > 0;
            }
        }
    }

    public class CompareStateAnyFiltersAndAdvancedPlayback : CompareStateAnyFilters
    {
        bool advancedOn;

        void Start()
        {
            base.Start();
            // Cached so that Pass does not query the setting on every call.
            advancedOn = GetSetting<bool>(Jalvorix.Studio.SolutionSettingsManager.Setting.studio_advanced_playback);
        }

        protected override void OnSettingChange(Jalvorix.Studio.SolutionSettingsManager.Setting setting, object value)
        {
            if (setting == Jalvorix.Studio.SolutionSettingsManager.Setting.studio_advanced_playback)
            {
                advancedOn = GetSetting<bool>(Jalvorix.Studio.SolutionSettingsManager.Setting.studio_advanced_playback);
            }
        }

        public override bool Pass()
        {
            return base.Pass() && advancedOn;
        }
    }
}
