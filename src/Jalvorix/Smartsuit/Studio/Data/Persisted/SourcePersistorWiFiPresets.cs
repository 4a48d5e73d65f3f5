/*
 * Abstract asset interface that saves WiFi presets and loads stored values into a given preset
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Smartsuit.Usb;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    public abstract class SourcePersistorWiFiPresets : ScriptableObject
    {
        public abstract bool Save(WifiPresets wifiPresets);
        public abstract void Load(WifiPresets wifiPresets);
    }
}
