/*
 * Builds the hub's part of the studio UI under ui and binds it to HubInterface.I and the shared
 * network configuration. The header's Commands dropdown opens the USB configuration panel and the
 * firmware modal, and its buttons are wired with direct listeners on the live objects. The
 * configuration panel's fields are bound to references that are also stored in networkConfig, so a
 * preset pick, Scan and Write read and change the values the fields are bound to. Write sends
 * through the hub and, once it reports back, keeps the values as a preset, saves the presets,
 * rebuilds the preset list and reads the hub again. The bootloader panel, the hub notices and the
 * explorer's recording listeners get the same port list, comname variable and hub state variables.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Smartsuit.Usb;
using Jalvorix.Smartsuit.Studio.UI;
using Jalvorix.Smartsuit.Studio.Data.UI;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The hub's panels: the header's commands dropdown that opens them, the hub configuration panel (port,
    /// the network fields bound to the hub's variables, IP fields that take only an address, WiFi scan, write once
    /// the hub is read, the WiFi presets, a note while no hub is plugged), the firmware upgrade window and the hub's notices. Also the explorer's recording listeners and the new take's notice.
    /// </summary>
    public static partial class StudioStart
    {
        /// <summary>
        /// Everything is bound to HubInterface.I and the shared networkConfig value captured here,
        /// and the button handlers below close over these two.
        /// </summary>
        static partial void CreateHubPanels(Transform ui)
        {
            var hub = HubInterface.I;
            var net = networkConfig.Value;
            var header = ui.Find("Header");
            // The dropdown wakes before it is hidden, so DropDownCommandsHeader.I is set while it is closed.
            var commands = new GameObject("Commands", typeof(RectTransform)).AddComponent<DropDownCommandsHeader>();
            // false keeps the dropdown's local layout instead of its world position when it joins
            // the header.
            commands.transform.SetParent(header, false);
            commands.gameObject.SetActive(false);
            var toggle = commands.gameObject.AddComponent<ToggleActive>();
            var commandsBtn = Ui<Button>(header, "CommandsBtn");
            // The Commands button toggles the dropdown open and shut; each command below also
            // toggles it, so picking one closes the list.
            commandsBtn.onClick.AddListener(toggle.Toggle);
            // Green while a hub's port is listed.
            var hubColour = commandsBtn.gameObject.AddComponent<ConnectSuitBehaviour>();
            (hubColour.bgImg, hubColour.plusImg, hubColour.txt, hubColour.coms) = (commandsBtn.gameObject.AddComponent<Image>(), Ui<Image>(commandsBtn.transform, "Plus"), Ui<Text>(commandsBtn.transform, "Text"), hub.coms);
            hubColour.txt.text = "Hub";
            var hubBtn = Ui<Button>(commands.transform, "HubConfiguration");
            hubBtn.gameObject.AddComponent<BtnHubConfiguration>();
            hubBtn.onClick.AddListener(toggle.Toggle);
            var firmwareBtn = Ui<Button>(commands.transform, "FirmwareUpdate");
            // FirmwareUpdateModal.I is read when the button is clicked, not while building, so the
            // modal created further down exists by then.
            firmwareBtn.onClick.AddListener(() => FirmwareUpdateModal.I.ShowPanel());
            firmwareBtn.onClick.AddListener(toggle.Toggle);
            var (normalAlpha, hoverAlpha) = (Asset<IntVariable>("normalAlpha"), Asset<IntVariable>("hoverAlpha"));
            (normalAlpha.Value, hoverAlpha.Value) = (150, 255);
            foreach (var (item, label) in new[] { (hubBtn, "Hub configuration"), (firmwareBtn, "Firmware update") })
            {
                Ui<Text>(item.transform, "Label").text = label;
                var alpha = item.gameObject.AddComponent<AlphaOnHover>();
                (alpha.normalAlpha, alpha.hoverAlpha) = (normalAlpha, hoverAlpha);
            }

            var usb = Ui<UsbInterfacePanel>(ui, "UsbInterfacePanel");
            var p = usb.transform;
            // The port dropdown lists hub.coms and writes the chosen name into the comname
            // variable that the firmware panel and the notices also read.
            var port = Choice(p, "UsbPort").gameObject.AddComponent<DropdownDataStringVariable>();
            port.data = hub.coms;
            port.setting = net.comname.variable;
            Ui<Button>(p, "Connect").onClick.AddListener(() =>
            {
                // With no port listed the selection is not applied, but TryGet is still called.
                if (hub.coms.Count > 0) port.ApplySetting(port.GetComponent<StudioDropdown>().value);
                hub.TryGet();
            });
            var status = Ui<TextFromBool>(p, "Status");
            status.reference = Ref<BoolReference, bool, BoolVariable>(hub.connectedVar);
            (status.textOnTrue, status.textOnFalse) = ("Hub read", "No hub read");
            // Adds the behaviour B to the InputField child of that name and hands it to bind,
            // which stores the reference both in the behaviour and in networkConfig.
            void Bound<B>(string name, System.Action<B> bind) where B : Component { bind(Ui<InputField>(p, name).gameObject.AddComponent<B>()); }
            StringReference Text(string name) { return Ref<StringReference, string, StringVariable>(Asset<StringVariable>(name)); }
            // Chained assignment: the field and networkConfig share one reference, so later writes
            // to net.ssid.Value go to the variable the field is bound to.
            Bound<StringReferenceInputBehaviour>("SSID", b => b.stringReference = net.ssid = Text("ssid"));
            Bound<StringReferenceInputBehaviour>("Password", b => b.stringReference = net.psk = Text("psk"));
            // SuitName reuses the reference networkConfig already has instead of a new asset.
            Bound<StringReferenceInputBehaviour>("SuitName", b => b.stringReference = net.suitname);
            Bound<StringReferenceInputBehaviour>("ServerIP", b => b.stringReference = net.serverIp = Text("serverIp"));
            Bound<StringReferenceInputBehaviour>("DeviceIP", b => b.stringReference = net.deviceIp = Text("deviceIp"));
            Bound<StringReferenceInputBehaviour>("Gateway", b => b.stringReference = net.gateway = Text("gateway"));
            Bound<UIntReferenceInputBehaviour>("Port", b => b.uintReference = net.port = Ref<UIntReference, uint, UIntVariable>(Asset<UIntVariable>("port")));
            Bound<UIntReferenceInputBehaviour>("Channel", b => b.uintReference = net.channel = Ref<UIntReference, uint, UIntVariable>(Asset<UIntVariable>("channel")));
            Bound<IntReferenceInputBehaviour>("Dhcp", b => b.intReference = net.dhcpMode = Ref<IntReference, int, IntVariable>(Asset<IntVariable>("dhcpMode")));
            Bound<IntReferenceInputBehaviour>("Security", b => b.intReference = net.securityType = Ref<IntReference, int, IntVariable>(Asset<IntVariable>("securityType")));
            Bound<IntReferenceInputBehaviour>("Band", b => b.intReference = net.rsiBand = Ref<IntReference, int, IntVariable>(Asset<IntVariable>("rsiBand")));
            // The networks the hub sees on its band, after the list's "Choose network ..." entry; picking one sets the SSID.
            var wifis = Asset<StudioWiFiData>("wifis");
            var networks = Choice(p, "Networks").gameObject.AddComponent<DropdownDataStringVariable>();
            networks.data = wifis;
            networks.setting = net.ssid.variable;
            networks.resetOnDataChange = false;   // a scan lists the networks and leaves the SSID as typed
            // The band is passed as a byte. The callback rebuilds the list with the prompt first,
            // then only the first _num_networks_found entries of scan_info: with 3 found the list
            // holds 4 entries, index 0 being the prompt.
            Ui<Button>(p, "Scan").onClick.AddListener(() => hub.TryScanForWifi((byte)net.rsiBand.Value, (ok, found) =>
                wifis.ResetRange(new[] { new HubConfiguration.USB_scan_info_t { ssid = "Choose network ..." } }.Concat(found.scan_info.Take(found._num_networks_found)))));
            foreach (var ip in new[] { "ServerIP", "DeviceIP", "Gateway" })
                p.Find(ip).gameObject.AddComponent<ValidateInputIP>().mainInputField = p.Find(ip).GetComponent<InputField>();
            IpFields(p);
            var noHub = Ui<Text>(p, "NoHub");
            noHub.text = "No hub plugged in";
            var noHubVisibility = p.gameObject.AddComponent<ObjectsVisibilityByDataSource>();
            (noHubVisibility.source, noHubVisibility.objects) = (hub.coms, new System.Collections.Generic.List<GameObject> { noHub.gameObject });
            // The kept WiFi presets by their friendly name (the network's name), listed once the hub is read, after the
            // list's "Choose preset ..." entry; picking one fills the network fields.
            var presets = Asset<StudioStringData>("presets");
            var presetList = Choice(p, "Presets");
            presetList.gameObject.AddComponent<DropdownDataBasic>().data = presets;
            // Rebuilds the list with the prompt at index 0, then each preset's friendly name in
            // wifiConfigurations order, which the pick below relies on.
            void List() { presets.ResetRange(new[] { "Choose preset ..." }.Concat(wifiPresets.wifiConfigurations.Select(c => c.friendlyName)).Select(n => new StringValuable { value = n })); }
            // Rebuilt on every change of connectedVar, true or false; the new value is not used.
            hub.connectedVar.OnChange.AddListener(read => List());
            presetList.onValueChanged.AddListener(i =>
            {
                // Index 0 is the prompt and index i maps to wifiConfigurations[i - 1], so picking
                // the first real entry (1) loads configuration 0.
                if (i == 0) return;
                // Channel and port are cast to uint and the three enums to int to fit the
                // variables the fields are bound to.
                var c = wifiPresets.wifiConfigurations[i - 1];
                (net.ssid.Value, net.psk.Value, net.channel.Value, net.serverIp.Value, net.deviceIp.Value, net.gateway.Value) = (c.ssid, c.password, (uint)c.channelNo, c.serverIp, c.deviceIp, c.gateway);
                (net.port.Value, net.dhcpMode.Value, net.securityType.Value, net.rsiBand.Value) = ((uint)c.serverPort, (int)c.dhcpMode, (int)c.securityType, (int)c.rsiBand);
            });
            // What Write writes to the hub is kept as a preset (in place of one of the same name), stored encrypted.
            void Keep()
            {
                // The preset's friendly name is the SSID, so a network written again under the
                // same SSID replaces its old preset.
                var kept = new WifiConfiguration { friendlyName = net.ssid.Value, ssid = net.ssid.Value, password = net.psk.Value, channelNo = (int)net.channel.Value, serverIp = net.serverIp.Value, deviceIp = net.deviceIp.Value,
                    gateway = net.gateway.Value, serverPort = (int)net.port.Value, dhcpMode = (HubConfiguration.DhcpMode)net.dhcpMode.Value, securityType = (HubConfiguration.SecurityType)net.securityType.Value, rsiBand = (HubConfiguration.RsiBand)net.rsiBand.Value };
                // RemoveAll drops every preset with that name before the new one is appended, so
                // the rewritten network moves to the end of the list.
                wifiPresets.wifiConfigurations.RemoveAll(c => c.friendlyName == kept.friendlyName);
                wifiPresets.wifiConfigurations.Add(kept);
                // The whole preset list is saved through the store, then List rebuilds the
                // dropdown so its indices match the changed list.
                StoreWarehouse.Get<StoreWiFiPresets>().Save(wifiPresets);
                List();
            }
            // Writing is possible once the hub's configuration was read.
            var write = Ui<Button>(p, "Write");
            // On completion the values are kept as a preset and the hub is read again.
            write.onClick.AddListener(() => hub.TryWrite(ok => { Keep(); hub.TryGet(); }));
            write.gameObject.AddComponent<InteractableOrBoolVariable>().variablesState = new[] { new VariableState { variable = hub.connectedVar, activeOnTrue = true } };
            Ui<Button>(p, "Close").onClick.AddListener(usb.HidePanel);

            var modal = Ui<FirmwareUpdateModal>(ui, "FirmwareUpdateModal");
            var b = Ui<BootloaderUpdatePanel>(modal.transform, "BootloaderUpdate");
            // Six holders, one per state of the bootloader upgrade: no suit, connecting, review,
            // upgrading, done and fail.
            var t = b.transform;
            (b.noSuitPanel, b.connectingPanel, b.reviewPanel) = (Holder(t, "NoSuit"), Holder(t, "Connecting"), Holder(t, "Review"));
            (b.upgradePanel, b.donePanel, b.failPanel) = (Holder(t, "Upgrading"), Holder(t, "Done"), Holder(t, "Fail"));
            var dots = Ui<Text>(b.connectingPanel.transform, "Text");
            dots.text = "Connecting";
            dots.gameObject.AddComponent<AnimateThreeDotsIfBool>().animateBool = Ref<BoolReference, bool, BoolVariable>(hub.connectingVar);
            // The upgrade panel gets the same comname variable, port list and state variables as
            // the configuration panel, so both follow the same hub.
            b.comName = net.comname.variable;
            b.hubProcessing = hub.processingVar;
            b.hubConnecting = hub.connectingVar;
            b.coms = hub.coms;
            b.suitBootloader = Ui<Text>(b.reviewPanel.transform, "Bootloader");
            b.suitBootloader.text = "Hub's bootloader";
            b.availableBootloader = Ui<Text>(b.reviewPanel.transform, "Available");
            b.availableBootloader.text = "Available bootloader";
            Ui<TextFromString>(b.reviewPanel.transform, "Port").reference = net.comname;
            b.upgradeButton = Ui<Button>(b.reviewPanel.transform, "Upgrade");
            b.upgradeButton.onClick.AddListener(b.PerformUpgrade);
            b.upgradeFiller = Ui<Image>(b.upgradePanel.transform, "Filler");
            Ui<Button>(b.failPanel.transform, "Retry").onClick.AddListener(b.Retry);
            // Both the done panel's Close and the modal's own Close hide the modal.
            Ui<Button>(b.donePanel.transform, "Close").onClick.AddListener(modal.HidePanel);
            Ui<Button>(modal.transform, "Close").onClick.AddListener(modal.HidePanel);

            Ui<AudioManager>(ui, "Audio");
            var notices = Ui<RectTransform>(ui, "HubNotices");
            // The three notice callers share one object and the hub's port list; the first two
            // also get the comname variable and one hub state each.
            var plugged = notices.gameObject.AddComponent<UsbConnectedNotifCaller>();
            (plugged.comName, plugged.coms, plugged.hubProcessing) = (net.comname.variable, hub.coms, hub.processingVar);
            var upgrade = notices.gameObject.AddComponent<UsbUpgradeNotifCaller>();
            (upgrade.comName, upgrade.coms, upgrade.hubConnecting) = (net.comname.variable, hub.coms, hub.connectingVar);
            notices.gameObject.AddComponent<UsbOnealertNofifCaller>().coms = hub.coms;

            // The explorer follows the recorder: a row for the take while it records, kept when its file is written.
            var explorer = ui.Find("Explorer").GetComponent<ExplorerPanel>();
            // Two listeners on the explorer route the recordingStarted and recordingFinished
            // events to its start and end handlers.
            var started = explorer.gameObject.AddComponent<StudioEventListener>();
            started.Event = recordingStarted;
            started.Response.AddListener(explorer.OnStartRecording);
            var ended = explorer.gameObject.AddComponent<StudioEventListener>();
            ended.Event = recordingFinished;
            ended.Response.AddListener(explorer.OnEndRecording);
            var notice = explorer.gameObject.AddComponent<RecordingNotifCaller>();
            // The current solution is read once here and handed to the notice caller.
            notice.currentSolution = CurrentSolution();
            var flushed = explorer.gameObject.AddComponent<StudioEventListenerRecording>();
            flushed.Event = onFlush;
            // The flush listener gets a new UnityEventRecording before its handler is added, and
            // onFlush reaches the notice's OnFlush through it.
            flushed.Response = new UnityEventRecording();
            flushed.Response.AddListener(notice.OnFlush);
        }

        // A dropdown with the list template it opens.
        static StudioDropdown Choice(Transform parent, string name)
        {
            var d = Ui<StudioDropdown>(parent, name);
            // Only the dropdown is kept; the Template, the Item toggle and the Label text are made
            // by name inside it.
            Ui<Text>(Ui<Toggle>(Ui<RectTransform>(d.transform, "Template"), "Item").transform, "Label");
            return d;
        }
    }
}
