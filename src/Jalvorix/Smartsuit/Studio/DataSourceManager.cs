using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class DataSourceManager : StudioBehavior
    {
        public DataSource sources;

        public GeoCity selectedCity { get; private set; }

        public bool IsGeoInfoSelected(SmartsuitGeoInfo info)
        {
            // Matches on exact equality of both coordinates.
            return selectedCity.latitude == info.latitude && selectedCity.longitude == info.longitude;
        }

        public static DataSourceManager I;


        private void Awake()
        {
            I = this;
        }

        void Start()
        {
            base.Start();
            var city = GetSetting<string>(SolutionSettingsManager.Setting.studio_city);
            // A negative index from GetIndex is clamped to 0, which selects the first city.
            int country = Mathf.Max(0, sources.cities.GetIndex(city));
            selectedCity = sources.cities.Data[country];

            sources.filters.Init();
        }

        protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
        {
            if (setting == SolutionSettingsManager.Setting.studio_city)
            {
                string city = value.ToString();
                int index = Mathf.Max(0, sources.cities.GetIndex(city));
                selectedCity = sources.cities.Data[index];
            } else if (setting == SolutionSettingsManager.Setting.studio_country )
            {
                selectedCity = sources.cities.Data[0];
            }
        }

}
}
