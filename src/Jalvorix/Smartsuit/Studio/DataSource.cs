/*
 * Groups the data assets that Studio draws from: geo cities and countries, mags, filters and
 * playback actors.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
    [Serializable]
    public struct DataSource {
        public StudioGeoCitiesData cities;
        public StudioGeoCountriesData countries;
        public StudioMagsData mags;
        public FilterData filters;
        public DataSourcePlaybackActors playbacks;
    }
}
