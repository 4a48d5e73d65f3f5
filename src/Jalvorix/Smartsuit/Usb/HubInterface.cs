/*
 * Unity component that drives the USB hub. Each Try method builds a query and queues a USB
 * function on a USBQueryQueue, and that function runs the native call on a worker thread. Worker
 * callbacks hand their work to AddTaskToMainThread instead of touching fields directly. Every
 * frame, Update advances the queue and mirrors its state into the BoolVariables, and it resets the
 * configuration when the selected port is missing from coms. A coroutine queues a port listing
 * every second to keep coms current.
 */
using Jalvorix.Smartsuit.Studio;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using static Jalvorix.Smartsuit.Usb.HubConfiguration;

namespace Jalvorix.Smartsuit.Usb
{
    public class HubInterface : Threadable
    {
        [HideInInspector]
        public string status = "...";
        /// <summary>
        /// Holds the selected port name and the settings read from or written to the hub. Its
        /// comname is the port every query targets.
        /// </summary>
        public NetworkConfigVariable networkConfig;
        /// <summary>
        /// The error field from the last configuration read. A non-zero value with a port selected
        /// makes hubFirmMissing true.
        /// </summary>
        public uint errorCode;

        public uint serialErrorCode;
        public string serialNumber;
        public string _KEY;
        public uint firmwareVersion;
        public uint usbApi;
        public uint wifiApi;
        public uint btApi;
        /// <summary>
        /// TryGet fills this from the hub's 12-char serial, and TryWriteSerial sends it back
        /// together with _KEY; the write needs exactly 12 chars.
        /// </summary>
        public string _HUB_SERIAL_NUMBER;
        List<USB_scan_info_t> wifis = new List<USB_scan_info_t>();

        /// <summary>
        /// Rebuilt by TryList. Update treats a selected port that is absent from this list as
        /// disconnected.
        /// </summary>
        public StudioStringData coms;

        public BoolVariable processingVar;
        public BoolVariable processingListVar;
        public BoolVariable wifiScanningVar;
        public BoolVariable connectingVar;
        public BoolVariable connectedVar;
        public BoolVariable writingConfig;
       
        /// <summary>
        /// Set in Awake, so a later instance replaces an earlier one. Awake runs before Start, so
        /// other scene components can use it from their Start.
        /// </summary>
        public static HubInterface I;

        public string FirmwareVersionStr => firmwareVersion.ToVersion().ToString();
        public uint bootloaderVersion;
        public string bootloaderVersionStr => bootloaderVersion.ToVersion().ToString();
        public bool hubFirmMissing => errorCode > 0 && !string.IsNullOrEmpty(networkConfig.Value.comname.Value);

        /// <summary>
        /// These read only the queue head, so each is true only while a matching query is the one
        /// running, not while it waits.
        /// </summary>
        bool processing { get { return queryQueue.ProcessingQuery; } }
        bool processingList { get { return queryQueue.ProcessingFastQuery; } }
        bool WritingConfig { get { return queryQueue.WritingConfigurationQuery; } }
        bool connecting { get { return queryQueue.ConnectingQuery; } }
        bool WiFiScanning { get { return queryQueue.WiFiScanningQuery; } }
        private USBQueryQueue queryQueue = new USBQueryQueue();

        public void Awake()
        {
            I = this;
            ClearList();
        }

        Thread thread;

        private void Start()
        {
            StartCoroutine(USBCheck());
        }

        /// <summary>
        /// Polls for ports once a second without end, and the empty callback means only coms
        /// changes. The queue drops the poll whenever the last queued query is not a fast one, so
        /// polling pauses behind slow queries.
        /// </summary>
        private IEnumerator USBCheck()
        {
            while (true)
            {
                yield return new WaitForSeconds(1);
                this.TryList((success, result) => { });
            }
        }

        /// <summary>
        /// base.Update runs first. Then Refresh removes a finished head query and starts the next
        /// one.
        /// </summary>
        internal void Update()
        {
            base.Update();
            queryQueue.Refresh();
            if (coms.GetIndex(networkConfig.Value.comname.Value) < 0)
            {
                networkConfig.Value.Reset();
                // Written only when currently true, so it is not set again on every frame.
                if (connectedVar.Value) connectedVar.Value = false;
            }
            // Copied from the queue head each frame, so these flags reflect only the running
            // query.
            processingVar.Value = processing;
            processingListVar.Value = processingList;
            connectingVar.Value = connecting;
            wifiScanningVar.Value = WiFiScanning;
            writingConfig.Value = WritingConfig;
        }

        /// <summary>
        /// Sends the whole networkConfig. onDone receives true on success and is not called on
        /// failure, which is only logged.
        /// </summary>
        public void TryWrite(System.Action<bool> onDone = null)
        {
            queryQueue.Queue(new USBFunctionWriteConfig(networkConfig.Value,
                (success, result) =>
                {
                    AddTaskToMainThread(() =>
                    {
                        if (onDone!=null) onDone(true);
                    });
                },
                (error) =>
                {
                    Debug.LogError("Failed to write network configuration");
                }));
        }

        /// <summary>
        /// On failure onDone receives false and the error code, which is -1 when the worker caught
        /// an exception.
        /// </summary>
        public void TryWriteSerial(System.Action<bool, int> onDone = null)
        {
            queryQueue.Queue(new USBFunctionWriteSerial(
                new QueryWriteSerial(networkConfig.Value.comname.Value, _KEY, _HUB_SERIAL_NUMBER),
                (success, result) =>
                {
                    ExecuteInMainThread(onDone, true, result);
                },
                (error) =>
                {
                    ExecuteInMainThread(onDone, false, error);
                }));
        }

        /// <summary>
        /// Reads the configuration and hub identity in one query. On success it copies every field
        /// on the main thread, sets connectedVar to true and calls onDone with the same two
        /// structs. Failure is only logged. The ContextMenu attribute also lets it run from the
        /// Inspector.
        /// </summary>
        [ContextMenu("Get Configuration")]
        public void TryGet(System.Action<LPRData, UUIDData> onDone = null)
        {
            QueryBase query = new QueryBase();
            query.comname = networkConfig.Value.comname.Value;
            queryQueue.Queue(new USBFunctionReadNetwork(query,
                (success, result) =>
                {
                    ExecuteInMainThread(new System.Action<LPRData, UUIDData>((p1, p2) =>
                    {
                        // errorCode comes from the network read, while serialErrorCode holds the
                        // separate error from the identity read.
                        errorCode = result.network.error;
                        networkConfig.Value.Copy(result.network);
                        serialNumber = result.uuids.GetSerialHex();
                        firmwareVersion = result.uuids.firmware;
                        bootloaderVersion = result.uuids.bootloader;
                        serialErrorCode = result.uuids.error;
                        _HUB_SERIAL_NUMBER = result.uuids.GetHubSerialNumberStr();
                        usbApi = result.uuids.usb_api_version;
                        wifiApi = result.uuids.wifi_api_version;
                        btApi = result.uuids.bt_api_version;
                        status = "Got serial number!";
                        connectedVar.Value = true;
                        if (onDone != null) onDone(p1, p2);
                    }), result.network, result.uuids);
                },
                (error) =>
                {
                    Debug.LogError("Failed to get suit configuration.");
                }));
        }

        public void TryHubUpgrade(string filepath, System.Action<bool, UpgradeStatus> onDone = null)
        {
            QueryFirmwareUpgrade query = new QueryFirmwareUpgrade();
            query.comname = networkConfig.Value.comname.Value;
            query.filepath = filepath;
            // A failure calls onDone with false and the error code in the status.
            queryQueue.Queue(new USBFunctionUpgradeHub(query,
                (success, result) =>
                {
                    ExecuteInMainThread(onDone, true, result);
                },
                (error) =>
                {
                    // The worker always reports -1 on failure, so error becomes 4294967295 after
                    // the cast to uint.
                    ExecuteInMainThread(onDone, false, new UpgradeStatus { error = (uint)error });
                }));
        }

        public void TrySensorUpgrade(string filepath, System.Action<bool, UpgradeStatus> onDone = null)
        {
            QueryFirmwareUpgrade query = new QueryFirmwareUpgrade();
            query.comname = networkConfig.Value.comname.Value;
            query.filepath = filepath;
            queryQueue.Queue(new USBFunctionUpgradeSensors(query,
                (success, result) =>
                {
                    ExecuteInMainThread(onDone, true, result);
                },
                (error) =>
                {
                    // As with the hub upgrade, a failure shows 4294967295 in error.
                    ExecuteInMainThread(onDone, false, new UpgradeStatus { error = (uint)error });
                }));
        }

        public void ClearList() {
            if (coms != null) {
                Debug.Log("Clearing coms list");
                coms.Clear();
            }
            else {
                Debug.LogWarning("coms null in ClearList()");
            }
        }

        /// <summary>
        /// On the main thread, replaces coms with the ports from the native listing, then calls
        /// onDone with true and coms itself. On this path onDone is invoked without a null check,
        /// so callers must pass one. On failure onDone receives false and a new empty
        /// StudioStringData, and coms keeps its old entries.
        /// </summary>
        public void TryList(System.Action<bool, StudioStringData> onDone)
        {
            queryQueue.Queue(new USBFunctionListSuits(new QueryEmpty(),
                (success, result) =>
                {
                    ExecuteInMainThread(new System.Action<bool, StudioStringData>(
                        (successIn, resultIn) =>
                        {
                            // Each port name is wrapped in a StringValuable, the item type that
                            // coms takes.
                            var list = new List<StringValuable>();
                            foreach (var suit in result.ComSuits())
                            {
                                var suit_i = new StringValuable();
                                suit_i.value = suit;
                                list.Add(suit_i); 
                            }
                            coms.ResetRange(list);
                            
                            onDone(successIn, resultIn);
                        }),
                      true, coms);
                },
                (error) =>
                {
                    ExecuteInMainThread(onDone, false, new StudioStringData());
                }));
        }

        /// <summary>
        /// Scans on the selected port. On failure nothing happens and onDone is never called, so
        /// callers get no signal.
        /// </summary>
        public void TryScanForWifi(byte wifiBand,System.Action<bool, WiFi_scan_t> onDone)
        {
            queryQueue.Queue(new USBFunctionScan(
                new QueryScan(networkConfig.Value.comname.Value, wifiBand),
                (success, result) =>
                {
                    ExecuteInMainThread(onDone, true, result);
                },
                (error) =>
                {
                }));
        }

        /// <summary>
        /// Stops only the running head query. Queries waiting behind it stay queued and start on
        /// the next Refresh.
        /// </summary>
        [ContextMenu("Abort")]
        public void StopLastTaskIfAny()
        {
            queryQueue.StopCurrentTask();
        }

        /// <summary>
        /// Defers a two-argument callback to the main thread and skips it when it is null. The
        /// arguments are captured now and used when the task runs.
        /// </summary>
        void ExecuteInMainThread<T, H>(System.Action<T, H> onDone, T param1, H param2)
        {
            AddTaskToMainThread(() =>
            {
                if (onDone != null) onDone(param1, param2);
            });
        }

        public delegate void OnHubEvent();

        public static event OnHubEvent OnGotConfiguration;
    }
}
