/*
 * On first start, stores a default country and city if no country is saved. It shows the panel
 * until `Ok` records that the local settings were confirmed.
 */
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio {
    public class FirstTimeLocalSettingsPanel : StudioPanel {
        void Start() {
            base.Start();
            // The defaults are written only when no country is stored, so a user's choice is never
            // overwritten.
            if (!HasSetting(SolutionSettingsManager.Setting.studio_country)) {
                SetSetting(SolutionSettingsManager.Setting.studio_country, "Denmark");
                SetSetting(SolutionSettingsManager.Setting.studio_city, "København");
            }
            if (GetSetting<bool>(SolutionSettingsManager.Setting.studio_first_time_local_settings)) {
                HidePanel();
            } else {
                HidePanel();
                ShowPanel();
            }
        }

        public void Ok() {
            // Once this flag is stored, later starts only hide the panel.
            SetSetting(SolutionSettingsManager.Setting.studio_first_time_local_settings, true);
            HidePanel();
        }
    }
}
