using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Usb;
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
        static void ReloadPlayerPrefs()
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
        public void WiFiPresetIsKeptEncryptedAndComesBack()
        {
            Scene.Frames(0);
            var persistor = ScriptableObject.CreateInstance<SourcePersistorWiFiPresetsJSon>();
            var saved = ScriptableObject.CreateInstance<WifiPresets>();
            saved.wifiConfigurations.Add(new WifiConfiguration { friendlyName = "Studio", ssid = "home-net", password = "hunter22", serverPort = 14041 });
            Assert.True(persistor.Save(saved));

            var stored = File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("STUDIO_DATA_PATH"), "PlayerPrefs.json"));
            Assert.Contains("wifipresets", stored);
            Assert.DoesNotContain("hunter22", stored);
            Assert.DoesNotContain("home-net", stored);

            ReloadPlayerPrefs();
            var loaded = ScriptableObject.CreateInstance<WifiPresets>();
            persistor.Load(loaded);
            var preset = Assert.Single(loaded.wifiConfigurations);
            Assert.Equal(("Studio", "home-net", "hunter22", 14041), (preset.friendlyName, preset.ssid, preset.password, preset.serverPort));
        }

        [Fact]
        public void ProfileScalesTheActor()
        {
            Scene.Frames(0);
            var rig = new GameObject("Actor");
            rig.AddComponent<Animator>();
            new GameObject("Body", typeof(SkinnedMeshRenderer)).transform.SetParent(rig.transform);
            Transform Bone(string name, Transform parent, float x, float y, float z = 0)
            {
                var t = new GameObject(name).transform;
                t.SetParent(parent);
                t.localPosition = new Vector3(x, y, z);
                return t;
            }
            var hips = Bone("Hips", rig.transform, 0, 1);
            var chest = Bone("Chest", Bone("Spine", hips, 0, 0.1f), 0, 0.2f);
            Bone("Head", Bone("Neck", chest, 0, 0.2f), 0, 0.1f);
            foreach (var side in new[] { "Left", "Right" })
            {
                float x = side == "Left" ? -0.1f : 0.1f;
                Bone(side + "Hand", Bone(side + "LowerArm", Bone(side + "UpperArm", Bone(side + "Shoulder", chest, x, 0.1f), x * 2, 0), x * 3, 0), x * 2, 0);
                var foot = Bone(side + "Foot", Bone(side + "LowerLeg", Bone(side + "UpperLeg", hips, x, 0), 0, -0.45f), 0, -0.45f);
                Bone(side + "Toes", foot, 0, -0.05f, 0.15f);
                Bone(side + "Heel", foot, 0, -0.08f, -0.05f);
            }
            var scale = rig.AddComponent<ScaleAvatar>();
            Scene.Frames(1);

            var profile = new BodyModel { TotalHeight = 2f, ShoulderHeight = 1.7f, HipHeight = 1.1f, AnkleHeight = 0.1f, ArmSpan = 2f, ShoulderWidth = 0.45f, HipWidth = 0.2f, FootLength = 0.3f, HeelOffset = 0.07f };
            scale.AvatarBodyModel.body = profile.body;
            scale.Refresh();
            Transform upper = hips.Find("LeftUpperLeg"), lower = upper.Find("LeftLowerLeg");
            Assert.Equal(0.517f, Vector3.Distance(upper.position, lower.position), 3);
            Assert.Equal(0.483f, Vector3.Distance(lower.position, lower.Find("LeftFoot").position), 3);
            Object.Destroy(rig);
            Scene.Frames(1);
        }

        [Fact]
        public void ProfileIsSavedAndReloadedWithItsDimensions()
        {
            Scene.Frames(0);
            var setup = new GameObject("IO", typeof(IOWarehouseSetup));
            StoreBodyModel Store()
            {
                var store = ScriptableObject.CreateInstance<StoreBodyModel>();
                store.persistor = ScriptableObject.CreateInstance<SourcePersistorBodyModelBinary>();
                store.profiles = ScriptableObject.CreateInstance<DataSourceBodyProfiles>();
                return store;
            }
            var profile = new BodyModel { name = "Tall Anna", TotalHeight = 1.92f, ShoulderHeight = 1.61f, HipHeight = 1.02f, AnkleHeight = 0.08f, ArmSpan = 1.95f, ShoulderWidth = 0.42f, HipWidth = 0.19f, FootLength = 0.28f, HeelOffset = 0.06f };
            profile._Color = new Color32(0, 138, 152, 255);
            Assert.True(Store().Add(profile));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "profiles", "Tall Anna.ssprof")));

            var reloaded = Store();
            reloaded.LoadProfiles();
            var back = reloaded.GetProfileByUUID(profile.uuid);
            Assert.NotNull(back);
            Assert.Equal("Tall Anna", back.name);
            Assert.False(back.IsDifferentFrom(profile));
            Assert.Equal((Color32)profile._Color, (Color32)back._Color);
            Object.Destroy(setup);
            Scene.Frames(1);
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
