/*
 * Keeps a process-wide store of studio settings keyed by StudioMemorySetting and shared through
 * static members by every subclass. Writing a value raises OnMemorySettingEvent. A read falls back
 * to its default when the key is absent or holds a value of another runtime type. The zoom
 * properties turn stored fractions into times within the current recording.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalvorix.Smartsuit.Studio
{
    public class MemoryBehavior : MonoBehaviour
    {

        protected delegate void OfflineSettingDel(StudioMemorySetting setting, object value);
        protected static event OfflineSettingDel OnMemorySettingEvent;

        public enum StudioMemorySetting
        {
            SPEED,
            ZOOM_START,
            ZOOM_END,
            TUTORIAL_ON,
            SELECTED_FILTER,
            SELECTED_PLAYBACK_SUIT
        }
        static Dictionary<StudioMemorySetting, object> memoryValues = new Dictionary<StudioMemorySetting, object>();

        /// <summary>
        /// Adds or overwrites the entry, then notifies listeners even when the value is unchanged;
        /// the stored object keeps the runtime type of value.
        /// </summary>
        protected static void SetMemorySetting<T>(StudioMemorySetting setting, T value)
        {
            if (!memoryValues.ContainsKey(setting))
            {
                memoryValues.Add(setting, value);
            }
            else
            {
                memoryValues[setting] = value;
            }
            OnMemorySettingEvent?.Invoke(setting, value);
        }

        /// <summary>
        /// Returns the stored value only when its runtime type equals defaultValue's exactly, with
        /// no conversion: an int 3 stored for ZOOM_START and read with 0.0f yields 0.0f. A null
        /// stored value or a null default throws at GetType.
        /// </summary>
        protected static T GetMemorySetting<T>(StudioMemorySetting setting, T defaultValue)
        {
            if (memoryValues.ContainsKey(setting))
            {
                object t = memoryValues[setting];
                if (t.GetType() != defaultValue.GetType())
                {
                    return defaultValue;
                }
                return (T)memoryValues[setting];
            }
            else
            {
                return defaultValue;
            }
        }

        protected float ZoomedStartTime
        {
            get
            {
                if (RawPlayback.currentRecording != null)
                {
                    // ZOOM_START is a fraction of Duration defaulting to 0: with Duration 120 and
                    // 0.25 stored, the start is 30. Without a current recording it is 0.
                    return RawPlayback.currentRecording.Duration * GetMemorySetting(StudioMemorySetting.ZOOM_START, 0.0f);
                }
                return 0;
            }
        }

        protected float ZoomedEndTime
        {
            get
            {
                if (RawPlayback.currentRecording != null)
                {
                    // ZOOM_END defaults to 1, the full duration; with no recording the end is also
                    // 0, not a duration.
                    return RawPlayback.currentRecording.Duration * GetMemorySetting(StudioMemorySetting.ZOOM_END, 1.0f);
                }
                return 0;
            }
        }


    }
}
