/*
 * WiFi preset persistor that stores nothing: Save reports success, and Load leaves the passed
 * presets exactly as they were on every call.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Smartsuit.Usb;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    [CreateAssetMenu(fileName = "PersistorWiFiPresetsDummy.Asset", menuName = "Studio/Persistors/WiFi presets dummy", order = 2)]
    public class SourcePersistorWiFiPresetsDummy : SourcePersistorWiFiPresets
    {
        public override void Load(WifiPresets wifiPresets)
        {
        }

        public override bool Save(WifiPresets wifiPresets)
        {
            return true;
        }
    }
}
