/*
 * Checks that settings written through SolutionSettingsManager survive a reload of PlayerPrefs and
 * that each write raises OnSettingChange once, in order. ReloadPlayerPrefs is also called from
 * other test files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Studio;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using Setting = Jalvorix.Studio.SolutionSettingsManager.Setting;

namespace Studio.Tests
{
    public class ProjectsTests
    {
        // As after a restart: PlayerPrefs are read again from their file.
        internal static void ReloadPlayerPrefs()
        {
            // GetField returns null if the private field is not found, and SetValue on that null
            // would throw.
            typeof(PlayerPrefs).GetField("prefs", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void SettingIsReadBackAfterRestartAndRaisesItsEvent()
        {
            // No frames run, but touching Scene runs its static constructor, so the data folder
            // and HOME are redirected before any setting is written.
            Scene.Frames(0);
            var raised = new List<(Setting, object)>();
            SolutionSettingsManager.OnSettingDel seen = (setting, value) => raised.Add((setting, value));
            SolutionSettingsManager.OnSettingChange += seen;
            SolutionSettingsManager.SetString(Setting.studio_city, "Aarhus");
            SolutionSettingsManager.SetBool(Setting.studio_bool_audio, false);
            // The event is static, so the handler is removed here; otherwise setting changes in
            // later tests would keep adding to this list.
            SolutionSettingsManager.OnSettingChange -= seen;

            ReloadPlayerPrefs();
            Assert.Equal("Aarhus", SolutionSettingsManager.GetString(Setting.studio_city));
            Assert.False(SolutionSettingsManager.GetBool(Setting.studio_bool_audio));
            // The bool write is expected to raise the boxed int 0, not false: a boxed false would
            // not equal a boxed 0, so this tuple comparison fails if the event passes a bool.
            Assert.Equal(new List<(Setting, object)> { (Setting.studio_city, "Aarhus"), (Setting.studio_bool_audio, 0) }, raised);
        }
    }
}
