/*
 * Keeps the suit's stored location in line with the city chosen in studio settings, through a
 * state machine stepped by Update. INIT reads the city from the studio_city setting. ASKING
 * compares the actor's reported coordinates with that city and asks the user with a yes/no
 * notification. LOCALIZE fetches field data for the city, sends it with actor.ApplyGeoInfo and
 * waits in WAITING. The success callback returns to ASKING and the failure callback to LOCALIZE.
 * OnDeath resets to INIT, OnReserect moves to ASKING, and setting changes swap the city and close
 * any open question.
 */
using Jalvorix.Structs;
using Jalvorix.UI;
using UnityEngine;
namespace Jalvorix.Smartsuit.Studio
{
    public class SmartsuitLocalization : StudioActorBehavior<SmartsuitStudioActor>
    {
        /// <summary>
        /// askNotif is the open question, tested through its implicit bool conversion; resultNotif
        /// is the last success or error message.
        /// </summary>
        private Notification askNotif, resultNotif;
        /// <summary>
        /// The last city the user was asked about; a question is shown only when the city's
        /// coordinates differ from it, so a No is not asked again every frame.
        /// </summary>
        GeoCity lastCity;
        GeoCity city;

        enum State
        {
            INIT,
            ASKING,
            LOCALIZE,
            WAITING
        }

        State state = State.INIT;

        /// <summary>
        /// Set by ApplyChangesIfNeeded; on the next ASKING frame it skips the question and goes
        /// straight to LOCALIZE.
        /// </summary>
        bool doItAnyway = false;

        private void Start()
        {
            base.Start();
            lastCity = new GeoCity();

        }


        public void ApplyChangesIfNeeded()
        {
            doItAnyway = true;
        }

        protected override void OnReserect()
        {
            state = State.ASKING;
        }

        protected override void OnDeath()
        {
            // A result message still on screen is cancelled when the actor goes away.
            if (resultNotif != null)
                if (!resultNotif.Closing)
                    resultNotif.Cancel();
            state = State.INIT;
        }

        private void Update()
        {
            switch (state)
            {
                case State.INIT:

                    // A negative index from GetIndex is clamped to 0, which selects the first city
                    // in the list.
                    var index = Mathf.Max(0, Sources.cities.GetIndex(GetSetting<string>(Jalvorix.Studio.SolutionSettingsManager.Setting.studio_city)));
                    city = Sources.cities.Data[index];
                    state = State.ASKING;

                    break;

                case State.ASKING:
                    // Without a city, the lookup in INIT runs again.
                    if (city == null)
                    {
                        state = State.INIT;
                        return;
                    }
                    if (doItAnyway)
                    {
                        doItAnyway = false;
                        if (askNotif) askNotif.Cancel();
                        state = State.LOCALIZE;
                        return;
                    }

                    // The comparison runs only while the actor has geo info, is alive and is
                    // streaming (FPS > 0); otherwise any open question is closed.
                    if (actor.GotGeoInfo && actor.actorAlive && actor.FPS > 0)
                    {
                        // Latitude and longitude are compared exactly, as floats.
                        if (actor.geoInfo.latitude != city.latitude || actor.geoInfo.longitude != city.longitude)
                        {
                            if (!askNotif)
                            {
                                if (lastCity.latitude != city.latitude || lastCity.longitude != city.longitude)
                                {
                                    lastCity = city;
                                    askNotif = ShowNotification(new NotificationOptions($"Do you want to use Smartsuit {actor.HubID} in {city.country}, {city.name}?", false, null, NotificationType.INFO, true));
                                    // Yes moves to LOCALIZE; No only shows a hint and leaves the
                                    // state at ASKING.
                                    askNotif.OnYes += () => { state = State.LOCALIZE; };
                                    askNotif.OnNo += () => { ShowNotification(new NotificationOptions("Please change your Smartsuit Pro's location from the advanced settings", 4, false, null, NotificationType.INFO, false)); };
                                }
                            }
                        }
                        else
                        {
                            if (askNotif) askNotif.Cancel();
                        }
                    }
                    else
                    {
                        if (askNotif) askNotif.Cancel();
                    }

                    break;

                case State.LOCALIZE:
                    if (city == null)
                    {
                        state = State.INIT;
                        return;
                    }
                    if (actor.GotGeoInfo && actor.actorAlive && actor.FPS > 0)
                    {
                        if (actor.geoInfo.latitude != city.latitude || actor.geoInfo.longitude != city.longitude)
                        {
                            // Entering WAITING before the request keeps Update from sending it
                            // again while the callback is pending.
                            state = State.WAITING;

                            var newInfo = Sources.mags.GetGeoInfo(city.latitude, city.longitude, 2);

                            actor.ApplyGeoInfo(newInfo, (info) =>
                            {
                                state = State.ASKING;
                                // Success is reported only if the echoed info matches every field
                                // sent: latitude, longitude, X and Z field, and gravity. Either
                                // way the state returns to ASKING to re-check.
                                if (info.latitude == newInfo.latitude && info.longitude == newInfo.longitude && newInfo.earthMagFieldX == info.earthMagFieldX && newInfo.earthMagFieldZ == info.earthMagFieldZ && newInfo.gravity == info.gravity)
                                {
                                    resultNotif = NotificationManager.I.ShowNotification(new NotificationOptions($"Your location is now set to {city.name} on Smartsuit {actor.HubID}", 2, false, null, NotificationType.INFO, false));
                                }
                                else
                                {
                                    resultNotif = NotificationManager.I.ShowNotification(new NotificationOptions($"Failed to apply your location to Smartsuit {actor.HubID}", 2, false, null, NotificationType.ERROR, false));
                                }
                            }, () =>
                            {
                                // fail
                                state = State.LOCALIZE;
                                // Returning to LOCALIZE makes the next Update resend the request
                                // while the actor is still connected and the coordinates still
                                // differ.
                                resultNotif = NotificationManager.I.ShowNotification(new NotificationOptions($"Failed to apply your location to Smartsuit {actor.HubID}", 2, false, null, NotificationType.ERROR, false));
                            }
                            );
                        }

                    }


                    break;

                case State.WAITING:
                    // pass

                    break;
            }

        }

        /// <summary>
        /// studio_city looks up the new city by name, and studio_country resets it to the first
        /// entry; both close the open question so ASKING re-checks against the new city.
        /// </summary>
        protected override void OnSettingChange(Jalvorix.Studio.SolutionSettingsManager.Setting setting, object value)
        {
            switch (setting)
            {
                case Jalvorix.Studio.SolutionSettingsManager.Setting.studio_city:
                    var index = Sources.cities.GetIndex(value.ToString());
                    city = Sources.cities.Data[index];
                    if (askNotif) askNotif.Cancel();
                    break;

                case Jalvorix.Studio.SolutionSettingsManager.Setting.studio_country:
                    city = Sources.cities.Data[0];
                    if (askNotif) askNotif.Cancel();
                    break;
            }
        }

    }

}
