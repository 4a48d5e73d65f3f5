/*
 * Sends Unity Analytics custom events tagged with a per-install ID and the studio version.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;
using Jalvorix.Studio;
using System;

public class StudioAnalytics{

    static string appId;

    static string AppID
    {
        get
        {
            // The ID is worked out once per run: "Editor" inside the editor, otherwise a GUID
            // stored under app_id in PlayerPrefs, so it stays the same across runs.
            if (appId == null)
            {
                if (Application.isEditor)
                {
                    appId = "Editor";
                }
                else
                {
                    if (!PlayerPrefs.HasKey("app_id"))
                    {
                        PlayerPrefs.SetString("app_id", Guid.NewGuid().ToString());
                    }
                    appId = PlayerPrefs.GetString("app_id");
                }
            }

            return appId;
        }
    }

    public static void CustomEvent(string eventName, IDictionary<string, object> eventData)
    {
        Dictionary<string, object> data = new Dictionary<string, object>(eventData);

        // AppID must be read before SetUserId uses the appId field, which only that getter fills;
        // a caller that already passes app_id or version makes Add throw.
        data.Add("app_id", AppID);
        data.Add("version", SmartsuitStudioVersion.Version);
        Analytics.SetUserId(appId);
        Analytics.CustomEvent(eventName, data);
    }
    public static void CustomEvent(string eventName)
    {
        CustomEvent(eventName, new Dictionary<string, object>());
    }
}
