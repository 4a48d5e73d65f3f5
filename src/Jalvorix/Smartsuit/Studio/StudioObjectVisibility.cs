/*
 * Shows or hides its GameObject, and optionally enables or disables one chosen behaviour, by
 * comparing boolean memory and persistent settings with the value each entry expects. Start
 * applies every entry, memory entries first and then persistent ones, and then lets visibleState
 * override the active flag. The setting-change callbacks later reapply only the entries whose
 * setting changed, and UpdateAnyway re-checks visibleState unless OnlyOnStart is set.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class StudioObjectVisibility : StudioBehavior
    {
        /// <summary>
        /// One entry ties a memory setting to the value that counts as visible; defaultValue is the
        /// fallback passed to GetMemorySetting.
        /// </summary>
        [System.Serializable]
        public struct MemoryVisibilitySetting
        {
            public MemoryBehavior.StudioMemorySetting setting;
            public bool defaultValue;
            public bool isVisible;
        }
        [System.Serializable]
        public struct PersistentVisibilitySetting
        {
            public Jalvorix.Studio.SolutionSettingsManager.Setting setting;
            public bool defaultValue;
            public bool isVisible;
        }

        public bool objectVisibility = true;
        public bool behaviorVisibility;
        public MonoBehaviour behavior;

        [Space(10)]
        public MemoryVisibilitySetting[] memorySettings;
        public PersistentVisibilitySetting[] persistentSettings;

        public bool OnlyOnStart;

        public CompareState visibleState;

        // Use this for initialization
        void Start()
        {

            base.Start();
            foreach (var m in memorySettings)
            {
                bool val = MemoryBehavior.GetMemorySetting(m.setting, m.defaultValue);
                // The test amounts to val == isVisible, so an entry with isVisible false shows the
                // target only while its setting is false. Each entry overwrites the result of the
                // one before, so with several entries the last one applied decides.
                if (behaviorVisibility && behavior)
                    behavior.enabled = (val && m.isVisible) || (!val && !m.isVisible);
                if (objectVisibility)
                    gameObject.SetActive((val && m.isVisible) || (!val && !m.isVisible));
            }

            foreach (var m in persistentSettings)
            {
                bool val = GetSetting<bool>(m.setting);
                if (behaviorVisibility && behavior)
                    behavior.enabled = (val && m.isVisible) || (!val && !m.isVisible);
                if (objectVisibility)
                    gameObject.SetActive((val && m.isVisible) || (!val && !m.isVisible));
            }

            // Runs after both loops, so a set visibleState replaces whatever active state the
            // settings chose.
            RefreshStateUpdate();
        }

        protected override void OnSettingChange(Jalvorix.Studio.SolutionSettingsManager.Setting setting, object value)
        {
            // Changes whose boxed value is not an int are ignored; for a matching entry the
            // current value is read back through GetSetting instead of being taken from value.
            if (value.GetType() != typeof(int))
                return;

            foreach (var m in persistentSettings)
            {
                if (m.setting == setting)
                {
                    bool val = GetSetting<bool>(m.setting);
                    if (behaviorVisibility && behavior)
                        behavior.enabled = (val && m.isVisible) || (!val && !m.isVisible);
                    if (objectVisibility)
                        gameObject.SetActive((val && m.isVisible) || (!val && !m.isVisible));
                }
            }
        }

        protected override void OnMemorySettingChange(MemoryBehavior.StudioMemorySetting setting, object value)
        {
            if (value.GetType() != typeof(int))
                return;

            foreach (var m in memorySettings)
            {
                if (m.setting == setting)
                {
                    // Here the int itself is used: 1 counts as true and any other number, such as
                    // 0 or 2, as false.
                    bool val = (int)value == 1;
                    if (behaviorVisibility && behavior)
                        behavior.enabled = (val && m.isVisible) || (!val && !m.isVisible);
                    if (objectVisibility)
                        gameObject.SetActive((val && m.isVisible) || (!val && !m.isVisible));
                }
            }
        }

        protected override void UpdateAnyway()
        {
            if (!OnlyOnStart)
                RefreshStateUpdate();
        }

        public void RefreshStateUpdate()
        {
            if (visibleState)
                gameObject.SetActive(visibleState.Pass());
        }
    }
}
