using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Usb;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Studio.Tests
{
    // The hub panels and notices as the scene wires them, against the C stand-in's hub.
    public class HubPanelTests : IDisposable
    {
        readonly string state = Path.Combine(Path.GetTempPath(), "hub-" + Guid.NewGuid() + ".state");
        readonly GameObject root = new GameObject("Root", typeof(RectTransform), typeof(Canvas));
        [DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
        [DllImport("libc")] static extern int unsetenv(string name);

        public HubPanelTests() { setenv("TELRIDEX_HUB_STATE", state, 1); }

        public void Dispose()
        {
            Time.timeScale = 1;
            unsetenv("TELRIDEX_HUB_ABSENT");
            UnityEngine.Object.Destroy(root);
            Scene.Frames(1);
            File.Delete(state);
        }

        GameObject Child(string name, GameObject parent = null)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent((parent ?? root).transform);
            return go;
        }

        string State(string key) { return File.ReadAllLines(state).First(l => l.StartsWith(key + "=")).Substring(key.Length + 1); }

        HubInterface Hub()
        {
            var hub = HubTests.Hub();
            hub.transform.SetParent(root.transform);
            return hub;
        }

        NotificationManager Notices() { return PanelsTests.Notices(root); }

        Notification[] Shown(NotificationManager manager) { return manager.container.GetComponentsInChildren<Notification>(); }

        [Fact]
        public void BootloaderPanelUpgradesTheHubFromTheBundledFilesWithProgress()
        {
            var hub = Hub();
            var panel = Child("Upgrade").AddComponent<BootloaderUpdatePanel>();
            panel.noSuitPanel = Child("NoSuit"); panel.connectingPanel = Child("Connecting"); panel.reviewPanel = Child("Review");
            panel.upgradePanel = Child("Upgrading"); panel.donePanel = Child("Done"); panel.failPanel = Child("Fail");
            panel.comName = hub.networkConfig.Value.comname.variable;
            panel.hubProcessing = hub.processingVar;
            panel.hubConnecting = hub.connectingVar;
            panel.coms = hub.coms;
            panel.upgradeButton = Child("Button").AddComponent<Button>();
            panel.upgradeFiller = Child("Filler").AddComponent<Image>();
            panel.suitBootloader = Child("Suit").AddComponent<Text>();
            panel.availableBootloader = Child("Available").AddComponent<Text>();
            Scene.Until(() => panel.reviewPanel.activeSelf && hub.connectedVar.Value);
            Assert.Equal("1.1.0", hub.FirmwareVersionStr);

            Time.timeScale = 40; // the panel's fixed pauses between the files
            panel.PerformUpgrade();
            Scene.Until(() => panel.upgradePanel.activeSelf);
            Scene.Until(() => !panel.upgradePanel.activeSelf, 30);
            Assert.True(panel.donePanel.activeSelf);
            Assert.InRange(panel.upgradeFiller.fillAmount, 0.01f, 0.99f);
            Assert.Equal(("100", "66048", "65538"), (State("upgrade_progress"), State("firmware"), State("bootloader")));
            Assert.Equal("", panel.comName.Value);
        }

        [Fact]
        public void NoticeTellsWhenTheHubIsPluggedAndUnplugged()
        {
            setenv("TELRIDEX_HUB_ABSENT", "1", 1);
            var manager = Notices();
            var audio = Child("Audio").AddComponent<AudioManager>();
            audio.Muted = true;
            Child("UsbPanel").AddComponent<UsbInterfacePanel>();
            var hub = Hub();
            var caller = Child("Connected").AddComponent<UsbConnectedNotifCaller>();
            caller.coms = hub.coms;
            caller.hubProcessing = hub.processingVar;
            Scene.Frames(30, 5);
            Assert.Empty(Shown(manager));

            unsetenv("TELRIDEX_HUB_ABSENT");
            Scene.Until(() => Shown(manager).Length == 1);
            Assert.Equal("Connecting Smartsuit", Shown(manager)[0].Text);
            Scene.Until(() => Shown(manager)[0].Text.EndsWith("Click here to set it up."));
            setenv("TELRIDEX_HUB_ABSENT", "1", 1);
            Scene.Until(() => Shown(manager).Length == 0);
        }

        [Fact]
        public void NoticeOffersTheUpgradeWhenTheHubsFirmwareIsOld()
        {
            var manager = Notices();
            var modal = Child("FirmwareModal").AddComponent<FirmwareUpdateModal>();
            var hub = Hub();
            var caller = Child("Upgrade").AddComponent<UsbUpgradeNotifCaller>();
            caller.comName = hub.networkConfig.Value.comname.variable;
            caller.coms = hub.coms;
            caller.hubConnecting = hub.connectingVar;
            Scene.Until(() => hub.coms.Count == 1);
            caller.comName.Value = hub.coms.Data[0].AsValue();
            hub.TryGet();
            Scene.Until(() => System.Array.Exists(Shown(manager), n => n.Text.StartsWith("New firmware")));
            var notice = System.Array.Find(Shown(manager), n => n.Text.StartsWith("New firmware"));
            notice.OnPointerClick(null);
            Assert.True(modal.gameObject.activeSelf);
        }
    }
}
