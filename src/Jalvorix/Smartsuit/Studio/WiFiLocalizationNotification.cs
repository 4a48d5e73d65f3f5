/*
 * When the selected city setting changes, asks each live suit for its geo info. Where a suit's
 * coordinates differ from the city's, it sends the suit geo info computed for the city. Requests
 * are asynchronous, so the counters are reset on each change and tallied by the callbacks.
 */
using Jalvorix.Smartsuit.Usb;
using Jalvorix.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
    public class WiFiLocalizationNotification : StudioBehavior {
        public UnityEngine.Sprite sprite;
        Notification notif;
        int successes;
        int failures;
        int total;

        void Update() {

        }

        protected override void OnSettingChange( SolutionSettingsManager.Setting setting, object value ) {
            if(setting == SolutionSettingsManager.Setting.studio_city) {
                string city = value.ToString();
                int index = Sources.cities.GetIndex(city);
                var city2 = Sources.cities[index] as GeoCity;
                Debug.Log("City selected: " + city2);

                total = LiveAliveSuits.Count;
                successes = 0;
                failures = 0;
                foreach(var suit in LiveAliveSuits) {
                    // Copied to a local so each callback updates the suit it was issued for.
                    SmartsuitStudioActor thisSuit = suit;
                    thisSuit.GetGeoInfo(
                        ( info ) => {
                            Debug.Log("Got GeoInfo: " + info);

                            // Any coordinate mismatch triggers an update; both outcomes count as a
                            // success.
                            if(info.longitude != city2.longitude || info.latitude != city2.latitude) {
                                var update = Sources.mags.GetGeoInfo(city2.latitude, city2.longitude, 2f);
                                thisSuit.SetGeoInfo(update);
                                successes++;
                                Debug.Log("Setting geo info : " + update);
                                Debug.Log("Need to update the info...");
                            } else {
                                successes++;
                                Debug.Log("Info seems updated...");
                            }
                        },
                        () => {
                            // Only the error callback counts failures.
                            failures++;
                            Debug.LogError("Failed to get GeoInfo...");
                        }
                    );
                }
            }
        }
    }
}
