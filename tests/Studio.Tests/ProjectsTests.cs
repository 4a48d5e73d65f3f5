using System;
using System.IO;
using Jalvorix.Smartsuit.Studio.Security;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    public class ProjectsTests
    {
        [Fact]
        public void WiFiPresetIsKeptEncryptedAndComesBack()
        {
            Scene.Frames(0);
            var json = "{\"presets\":[{\"ssid\":\"home\",\"psk\":\"hunter22\"}]}";
            PlayerPrefs.SetString("wifipresets", StudioSecurity.Encrypt(json));

            var stored = File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("STUDIO_DATA_PATH"), "PlayerPrefs.json"));
            Assert.Contains("wifipresets", stored);
            Assert.DoesNotContain("hunter22", stored);
            Assert.Equal(json, StudioSecurity.Decrypt(PlayerPrefs.GetString("wifipresets")));
            Assert.NotEqual(StudioSecurity.Encrypt(json), StudioSecurity.Encrypt(json));
        }
    }
}
