/*
 * Keeps a tooltip describing the selected studio city. It reads the city setting at start and
 * again whenever that setting changes. It then looks up the city's geo data and writes latitude,
 * longitude, magnetic field and gravity into the tip text.
 */
using Jalvorix.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class CityInfoTip : StudioBehavior
    {
        private GeoCity city;

        public Tooltip tip;

        void Start()
        {
            base.Start();
            if (!tip) tip = GetComponent<Tooltip>();
            ChangeTip(GetSetting<string>(SolutionSettingsManager.Setting.studio_city));
        }

        protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
        {
            if (setting == SolutionSettingsManager.Setting.studio_city)
                ChangeTip(value.ToString());
        }


        private void ChangeTip(string cityStr)
        {
            // Clamping to 0 means any negative index from the lookup selects the first city in the
            // list.
            int cityIdx = Mathf.Max(0, Sources.cities.GetIndex(cityStr));
            city = Sources.cities.Data[cityIdx];

            SmartsuitGeoInfo info = Sources.mags
                .GetGeoInfo(city.latitude, city.longitude, 2);

            tip.tip = "Location information for "
                + city.name + ", " + city.country + "\n" +
                " - Latitude:\t\t\t" + info.latitude + "\n" +
                " - Longitude:\t\t" + info.longitude + "\n" +
                " - MagneticField:\t" + info.earthMagFieldX + ", " + info.earthMagFieldZ + "\n" +
                " - Gravity:\t\t\t\t" + info.gravity;
        }
    }
}
