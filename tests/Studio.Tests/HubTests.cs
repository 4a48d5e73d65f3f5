/*
 * Runs hub jobs directly on a USBQueryQueue without the scene. Two further tests build a bare
 * HubInterface object and drive it frame by frame. Each job is queued and the test spins until its
 * Done flag is set, while the job's callback copies its result into a local. Each instance points
 * the hub-state variable at its own temporary file, and tests read that file to see what reached
 * the hub. The hub-absent variable makes the library report no hub.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Usb;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    // The hub jobs through USBQueryQueue and HubConfiguration against the C stand-in, each test with its own hub state file.
    public class HubTests : IDisposable
    {
        /// <summary>
        /// The port name every job addresses; list results are compared against it.
        /// </summary>
        const string Port = "/dev/ttyACM0";
        readonly string state = Path.Combine(Path.GetTempPath(), "hub-" + Guid.NewGuid() + ".state");
        readonly USBQueryQueue queue = new USBQueryQueue();

        // The library reads the process environment, which Environment.SetEnvironmentVariable leaves alone.
        [DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
        [DllImport("libc")] static extern int unsetenv(string name);

        public HubTests() { setenv("TELRIDEX_HUB_STATE", state, 1); }

        public void Dispose()
        {
            unsetenv("TELRIDEX_HUB_ABSENT");
            File.Delete(state);
        }

        void Run(USBFunctionBase job)
        {
            // SpinUntil gives up after 10 seconds and returns false. The assert turns a job that
            // never ends into a test failure rather than a hang.
            queue.Queue(job);
            Assert.True(SpinWait.SpinUntil(() => job.Done, 10000), "job did not end");
        }

        HubConfiguration.ComData List()
        {
            var coms = default(HubConfiguration.ComData);
            // The callback copies the port list into the local. It stays default if the callback
            // never runs.
            Run(new USBFunctionListSuits(new QueryEmpty(), (ok, r) => coms = r, null));
            return coms;
        }

        NetworkConfigurationCombined Read()
        {
            var read = default(NetworkConfigurationCombined);
            // Reads from the fixed port; the result stays default when the callback is not called.
            Run(new USBFunctionReadNetwork(new QueryBase { comname = Port }, (ok, r) => read = r, null));
            return read;
        }

        [Fact]
        public void WritesTheSerialWithTheHubsKey()
        {
            int code = 1;
            // code starts at 1, so a callback that never fires cannot pass as the success code 0.
            // The serial is then read back from the hub, and a write with a different key must
            // return nonzero.
            Run(new USBFunctionWriteSerial(new QueryWriteSerial(Port, "", "SS2000000042"), (ok, r) => code = r, null));
            Assert.Equal(0, code);
            Assert.Equal("SS2000000042", HubConfiguration.GetSuitUUID(Port).GetHubSerialNumberStr());
            Assert.NotEqual(0, HubConfiguration.WriteSerialNumber(Port, "wrong", "SS2000000043"));
        }

        [Fact]
        public void StopsTheRunningJobAndTakesTheNext()
        {
            var file = Path.Combine(Path.GetTempPath(), "hub-" + Guid.NewGuid() + ".sfh");
            // An upgrade file of 60000 zero bytes keeps the job executing long enough to be
            // stopped.
            File.WriteAllBytes(file, new byte[60000]);
            var upgrade = new USBFunctionUpgradeHub(new QueryFirmwareUpgrade { comname = Port, filepath = file }, null, null);
            queue.Queue(upgrade);
            // Waits for the status to read exactly "executing command" before stopping.
            Assert.True(SpinWait.SpinUntil(() => upgrade.Status == "executing command", 5000));
            queue.StopCurrentTask();
            // StopCurrentTask must mark the job done with "Aborted!" and leave the queue free at
            // once.
            Assert.Equal((false, true, "Aborted!"), (queue.ProcessingQuery, upgrade.Done, upgrade.Status));
            // A list job run right after shows the queue takes new work and the port is still
            // listed.
            Assert.Equal(new[] { Port }, List().ComSuits().ToArray());
            // The library call runs to its end in the background: let it finish before the next test.
            Assert.True(SpinWait.SpinUntil(() => File.ReadAllLines(state).Contains("firmware=0"), 10000));
            File.Delete(file);
        }

        /// <summary>
        /// Creates a fresh ScriptableObject of type T for each variable and data asset the hub
        /// object needs.
        /// </summary>
        internal static T Asset<T>() where T : ScriptableObject { return ScriptableObject.CreateInstance<T>(); }

        // The hub object as the scene holds it, its port name shared with the panels through a variable.
        internal static HubInterface Hub(StringVariable suitname = null)
        {
            var go = new GameObject("Hub");
            // The object stays inactive while fields are filled, so Unity runs the component's
            // Awake and OnEnable only at SetActive(true), once every reference is set.
            go.SetActive(false);
            var hub = go.AddComponent<HubInterface>();
            hub.networkConfig = Asset<NetworkConfigVariable>();
            hub.networkConfig.Value = new QueryWriteNetwork();
            // comname uses a variable rather than a constant, so the port assigned in Connect is
            // seen by everything sharing that variable.
            hub.networkConfig.Value.comname = new StringReference { useConstant = false, variable = Asset<StringVariable>() };
            // A Unity object converts to false when null, so suitname is wired in only when a
            // variable is passed.
            if (suitname) hub.networkConfig.Value.suitname = new StringReference { useConstant = false, variable = suitname };
            hub.coms = Asset<StudioStringData>();
            hub.processingVar = Asset<BoolVariable>(); hub.processingListVar = Asset<BoolVariable>(); hub.wifiScanningVar = Asset<BoolVariable>();
            hub.connectingVar = Asset<BoolVariable>(); hub.connectedVar = Asset<BoolVariable>(); hub.writingConfig = Asset<BoolVariable>();
            go.SetActive(true);
            return hub;
        }

        static void Connect(HubInterface hub)
        {
            Scene.Until(() => hub.coms.Count == 1);
            // The first listed port goes into comname before TryGet, which then connects to it.
            hub.networkConfig.Value.comname.Value = hub.coms.Data[0].AsValue();
            hub.TryGet();
            Scene.Until(() => hub.connectedVar.Value);
        }

        [Fact]
        public void HubIdPanelWritesANewIdAndReadsItBack()
        {
            var suitname = Asset<StringVariable>();
            var hub = Hub(suitname);
            Connect(hub);
            var panel = new GameObject("HubId").AddComponent<UpdateHubIDPanel>();
            panel.newHubId = Asset<StringVariable>();
            panel.suitname = suitname;
            // After one frame the panel has proposed a new id of three capitals or digits.
            Scene.Frames(1);
            var id = panel.newHubId.Value;
            Assert.Matches("^[A-Z0-9]{3}$", id);
            panel.ApplyID();
            // Waits for the state file to hold the new suitname and for processing to end. The
            // shared suitname variable must then hold it too.
            Scene.Until(() => File.ReadAllLines(state).Contains("suitname=" + id) && !hub.processingVar.Value);
            Assert.Equal(id, suitname.Value);
            // Destroyed so the hub and the panel do not carry over into other tests.
            UnityEngine.Object.Destroy(hub.gameObject);
            UnityEngine.Object.Destroy(panel.gameObject);
        }

        [Fact]
        public void SaysWhenNoHubIsPlugged()
        {
            // With the hub absent, the list is empty, the network read reports error 1 and the
            // serial write returns -1.
            setenv("TELRIDEX_HUB_ABSENT", "1", 1);
            Assert.Empty(List().ComSuits());
            Assert.Equal(1u, Read().network.error);
            Assert.Equal(-1, HubConfiguration.WriteSerialNumber(Port, "", "SS2000000042"));
        }
    }
}
