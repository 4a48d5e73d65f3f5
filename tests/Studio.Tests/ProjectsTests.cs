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
            typeof(PlayerPrefs).GetField("prefs", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void SettingIsReadBackAfterRestartAndRaisesItsEvent()
        {
            Scene.Frames(0);
            var raised = new List<(Setting, object)>();
            SolutionSettingsManager.OnSettingDel seen = (setting, value) => raised.Add((setting, value));
            SolutionSettingsManager.OnSettingChange += seen;
            SolutionSettingsManager.SetString(Setting.studio_city, "Aarhus");
            SolutionSettingsManager.SetBool(Setting.studio_bool_audio, false);
            SolutionSettingsManager.OnSettingChange -= seen;

            ReloadPlayerPrefs();
            Assert.Equal("Aarhus", SolutionSettingsManager.GetString(Setting.studio_city));
            Assert.False(SolutionSettingsManager.GetBool(Setting.studio_bool_audio));
            Assert.Equal(new List<(Setting, object)> { (Setting.studio_city, "Aarhus"), (Setting.studio_bool_audio, 0) }, raised);
        }

        [Fact]
        public void ProjectDatabaseKeepsTheProjectAfterReopening()
        {
            Scene.Frames(0);
            File.Delete(Path.Combine(Application.persistentDataPath, "projects-test.db"));
            var solution = new Solution { path = Path.Combine(Application.persistentDataPath, "Dance"), creationDate = new DateTime(2026, 1, 2) };
            var project = new ProjectFile { projectName = "Dance", exportFolder = "/Export", defaultProfileNames = new List<string> { "a" }, openHierarchy = new List<string>() };
            var db = ScriptableObject.CreateInstance<SQLiteHelper>();
            db.Init("projects-test.db");
            db.InsertProject(project, solution);
            db.Close();

            var reopened = ScriptableObject.CreateInstance<SQLiteHelper>();
            reopened.Init("projects-test.db");
            Assert.NotEqual(Guid.Empty, project.Guid);
            Assert.Equal(project.Guid, reopened.ReadProjectGuid(solution.path));
            Assert.Equal(Guid.Empty, reopened.ReadProjectGuid(solution.path + "2"));
            reopened.Close();
        }
    }
}
