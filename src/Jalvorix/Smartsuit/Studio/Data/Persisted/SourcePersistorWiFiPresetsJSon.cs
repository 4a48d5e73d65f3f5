/*
 * Keeps WiFi presets in PlayerPrefs under "wifipresets" as JSON passed through
 * StudioSecurity.Encrypt, and Load reverses both steps into the given object.
 */
using UnityEngine;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Usb;
using System;
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using Jalvorix.Smartsuit.Studio.Security;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    [CreateAssetMenu(fileName = "PersistorWiFiPresetsJSon.Asset", menuName = "Studio/Persistors/WiFi presets json", order = 2)]
    public class SourcePersistorWiFiPresetsJSon : SourcePersistorWiFiPresets
    {
        public override bool Save(WifiPresets wifiPresets)
        {
            PlayerPrefs.SetString("wifipresets", StudioSecurity.Encrypt(JsonUtility.ToJson(wifiPresets)));
            return true;
        }

        public override void Load(WifiPresets wifiPresets)
        {
            try {
                if (PlayerPrefs.HasKey("wifipresets"))
                {
                    // Decrypt has to undo what Encrypt did in Save. Overwriting keeps any fields
                    // absent from the stored JSON. Errors are logged and not rethrown, and since
                    // Load returns nothing, the caller cannot tell a failed load from a missing
                    // key.
                    JsonUtility.FromJsonOverwrite(StudioSecurity.Decrypt(PlayerPrefs.GetString("wifipresets", String.Empty)), wifiPresets);
                }
            }
            catch (Exception EX)
            {
                Debug.LogError("Failed to load wifi presets\n" + EX.Message + "\n" + EX.StackTrace);
            }
        }
    }
}
