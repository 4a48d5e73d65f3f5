/*
 * Drives the studio scene's hub features end to end through text console commands. It covers the
 * notices that appear as a hub is plugged and unplugged, the hub configuration panel reading and
 * writing network settings, the firmware upgrade window and the old-firmware notice. Each instance
 * points the hub-state environment variable at its own temporary file through libc setenv, because
 * the library reads the process environment. Tests then read that file's key=value lines to see
 * what reached the hub. Dispose undoes the global changes a test can make: time scale, the
 * hub-absent variable, the scene and the state file.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Usb;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    // The hub's panels and notices from the start, through the console, against the C stand-in's hub.
    public class HubPanelTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance gives every test its own hub state file.
        /// </summary>
        readonly string state = Path.Combine(Path.GetTempPath(), "hub-" + Guid.NewGuid() + ".state");
        [DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
        [DllImport("libc")] static extern int unsetenv(string name);

        /// <summary>
        /// This is set in the constructor, so the path is in place before any test starts the
        /// studio or touches the hub. Overwrite 1 replaces a value left by another class.
        /// </summary>
        public HubPanelTests() { setenv("TELRIDEX_HUB_STATE", state, 1); }

        public void Dispose()
        {
            // The firmware test raises the time scale to 40. Resetting it here keeps later tests
            // at normal speed even when that test fails midway.
            Time.timeScale = 1;
            // Several tests set the hub-absent variable. Clearing it lets the next test see a
            // plugged hub.
            unsetenv("TELRIDEX_HUB_ABSENT");
            Scene.Clear();
            File.Delete(state);
        }

        /// <summary>
        /// Path prefixes for console click, type and ls commands. Usb ends with a slash so a child
        /// name is appended directly, as in Usb + "Connect".
        /// </summary>
        const string Usb = "Studio/Canvas/UsbInterfacePanel/", Notices = "Studio/Canvas/Notifications/Container";

        static string Console(string line) { return ProjectJobsTests.Console(line); }

        /// <summary>
        /// Returns the text after the first line beginning "key=". For the line "psk=secret99",
        /// State("psk") skips four characters and returns "secret99". First throws when no line has
        /// the key.
        /// </summary>
        string State(string key) { return File.ReadAllLines(state).First(l => l.StartsWith(key + "=")).Substring(key.Length + 1); }

        /// <summary>
        /// Holds the text of every Notification under the notification container, in hierarchy
        /// order. An empty array means no notice is shown.
        /// </summary>
        static string[] Shown() { return NotificationManager.I.container.GetComponentsInChildren<Notification>().Select(n => n.Text).ToArray(); }

        /// <summary>
        /// The header's Commands button opens the menu first. The second click, on the named entry,
        /// relies on that menu being open.
        /// </summary>
        static void Open(string command)
        {
            Console("click Studio/Canvas/Header/CommandsBtn");
            Console("click Studio/Canvas/Header/Commands/" + command);
        }

        // The hub configuration panel open and the plugged hub read.
        static void Connect()
        {
            Open("HubConfiguration");
            // Connect is clicked only after the plugged hub has appeared in the port list.
            Scene.Until(() => HubInterface.I.coms.Count == 1);
            Console("click " + Usb + "Connect");
            // ls prints the Status label's text in quotes. "Hub read" there marks the end of the
            // read.
            Scene.Until(() => Console("ls " + Usb + "Status").Contains("\"Hub read\""));
        }

        [Fact]
        public void NoticeTellsWhenTheHubIsPluggedAndUnpluggedAndOpensItsPanelWhichReadsAndForgetsIt()
        {
            // The test starts with no hub, so the first frames must show no notice at all.
            setenv("TELRIDEX_HUB_ABSENT", "1", 1);
            ProjectJobsTests.Start();
            Scene.Frames(30, 5);
            Assert.Empty(Shown());

            unsetenv("TELRIDEX_HUB_ABSENT");
            // Plugging the hub shows exactly one notice, the connecting one. Unplugging during
            // that removes it again.
            Scene.Until(() => Shown().SequenceEqual(new[] { "Connecting Smartsuit" }));
            setenv("TELRIDEX_HUB_ABSENT", "1", 1);
            Scene.Until(() => Shown().Length == 0);

            unsetenv("TELRIDEX_HUB_ABSENT");
            // On the next plug the notice ends with the set-up prompt, and clicking it must open
            // the hub panel.
            Scene.Until(() => Shown().Length == 1 && Shown()[0].EndsWith("Click here to set it up."));
            Console("click " + Notices + "/NotificationTemplate(Clone)");
            Assert.True(UsbInterfacePanel.I.gameObject.activeSelf);

            Console("click " + Usb + "Connect");
            Scene.Until(() => Console("ls " + Usb + "Status").Contains("\"Hub read\""));
            var hub = HubInterface.I;
            var config = hub.networkConfig.Value;
            // Reading fills the shared network config as well as the hub's firmware and serial
            // fields.
            Assert.Equal(("HUB", "127.0.0.1", 14041u), (config.suitname.Value, config.serverIp.Value, config.port.Value));
            Assert.Equal(("1.1.0", "1A2B3C4D-5E6F7081-92A3B4C5-D6E7F809", "000000000000"), (hub.FirmwareVersionStr, hub.serialNumber, hub._HUB_SERIAL_NUMBER));
            // Unplugged, the hub is forgotten.
            setenv("TELRIDEX_HUB_ABSENT", "1", 1);
            // Both the port list and the connected flag must clear. The check below then shows the
            // port name in the config was reset too.
            Scene.Until(() => hub.coms.Count == 0 && !hub.connectedVar.Value);
            Assert.Equal("", config.comname.Value);
        }

        [Fact]
        public void HubPanelWritesTheScannedNetworkToTheHubAndKeepsItAsAPresetForTheNextStart()
        {
            var studio = ProjectJobsTests.Start();
            Connect();
            // Connect reads the hub's current server address into the panel's fields before any
            // scan.
            Assert.Contains("ServerIP = \"127.0.0.1\"", Console("ls " + Usb));

            Console("click " + Usb + "Scan");
            var networks = UsbInterfacePanel.I.transform.Find("Networks").GetComponent<UnityEngine.UI.Dropdown>();
            // Scan fills the Networks dropdown, and three options are expected from its result.
            Scene.Until(() => networks.options.Count == 3);
            Console("click " + Usb + "Networks");
            // Dropdown items are named by index and label. The quotes keep a path containing
            // spaces as one console argument.
            Console("click \"" + Usb + "Networks/Dropdown List/Item 1: StudioNet_2.4G\"");
            Console("type " + Usb + "Password secret99");
            Console("type " + Usb + "Port 14045");
            Console("click " + Usb + "Write");
            // Waits for the SSID in the hub state and for the processing flag to drop, so the
            // write job has ended before the other keys are read.
            Scene.Until(() => State("ssid") == "StudioNet_2.4G" && !HubInterface.I.processingVar.Value);
            Assert.Equal(("secret99", "14045"), (State("psk"), State("server_port")));
            Assert.Contains("SSID = \"StudioNet_2.4G\"", Console("ls " + Usb));

            // Kept encrypted; after a restart, with the hub reset, picking the preset fills the fields again.
            Func<string> prefs = () => File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("STUDIO_DATA_PATH"), "PlayerPrefs.json"));
            // Presets are saved into PlayerPrefs.json under the data path, which is polled until
            // the key appears.
            Scene.Until(() => prefs().Contains("\"wifipresets\""));
            // Neither the password nor the SSID may appear in plain text in the preferences file.
            Assert.DoesNotContain("secret99", prefs());
            Assert.DoesNotContain("StudioNet", prefs());
            File.Delete(state);
            ProjectJobsTests.Restart(studio);
            Connect();
            // After the restart the read gives an empty password, so the values filled below can
            // only come from the saved preset.
            Assert.Contains("Password = \"\"", Console("ls " + Usb));
            Console("click " + Usb + "Presets");
            Console("click \"" + Usb + "Presets/Dropdown List/Item 1: StudioNet_2.4G\"");
            var fields = Console("ls " + Usb);
            Assert.Contains("SSID = \"StudioNet_2.4G\"", fields);
            Assert.Contains("Password = \"secret99\"", fields);
            Assert.Contains("Port = \"14045\"", fields);
        }

        [Fact]
        public void FirmwareWindowUpgradesTheHubFromTheBundledFilesWithProgress()
        {
            ProjectJobsTests.Start();
            Open("FirmwareUpdate");
            var panel = UnityEngine.Object.FindObjectOfType<BootloaderUpdatePanel>();
            Scene.Until(() => panel.reviewPanel.activeSelf && HubInterface.I.connectedVar.Value);
            // The review panel must show the hub's bootloader before the upgrade starts.
            Assert.Contains("Bootloader = \"Hub's bootloader\n", Console("ls Studio/Canvas/FirmwareUpdateModal/BootloaderUpdate/Review"));

            Time.timeScale = 40; // the panel's fixed pauses between the files
            Console("click Studio/Canvas/FirmwareUpdateModal/BootloaderUpdate/Review/Upgrade");
            Scene.Until(() => panel.upgradePanel.activeSelf);
            // The upgrade panel closing marks the end of the upgrade, after which the done panel
            // must be showing.
            Scene.Until(() => !panel.upgradePanel.activeSelf, 30);
            Assert.True(panel.donePanel.activeSelf);
            Assert.InRange(panel.upgradeFiller.fillAmount, 0.01f, 0.99f);
            // The state file must hold a progress of 100 and the firmware and bootloader values
            // written from the bundled files.
            Assert.Equal(("100", "66048", "65538"), (State("upgrade_progress"), State("firmware"), State("bootloader")));
            Console("click Studio/Canvas/FirmwareUpdateModal/BootloaderUpdate/Done/Close");
            Assert.False(FirmwareUpdateModal.I.gameObject.activeSelf);
        }

        [Fact]
        public void NoticeOffersTheUpgradeWhenTheHubsFirmwareIsOld()
        {
            ProjectJobsTests.Start();
            Connect();
            Console("click " + Usb + "Close");
            // Closing the hub panel lets the old-firmware notice appear, and the test waits for
            // one starting "New firmware".
            Scene.Until(() => Shown().Any(n => n.StartsWith("New firmware")));
            var notice = NotificationManager.I.container.GetComponentsInChildren<Notification>().First(n => n.Text.StartsWith("New firmware"));
            // Several notices can share the template's name, so the sibling index in brackets
            // picks this one.
            Console("click " + Notices + "/NotificationTemplate(Clone)[" + notice.transform.GetSiblingIndex() + "]");
            Assert.True(FirmwareUpdateModal.I.gameObject.activeSelf);
        }
    }
}
