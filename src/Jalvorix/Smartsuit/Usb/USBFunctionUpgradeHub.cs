/*
 * Wraps a hub firmware upgrade as a USB job. Query hands the port and firmware path to
 * HubConfiguration.PerformHubUpgrade and returns its UpgradeStatus as the result.
 */
namespace Jalvorix.Smartsuit.Usb
{
    public class USBFunctionUpgradeHub : USBFunction<HubConfiguration.UpgradeStatus, QueryFirmwareUpgrade>
    {
        public USBFunctionUpgradeHub(QueryFirmwareUpgrade query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded)
            : base(query, onDoneThreaded, onFailThreaded) { }

        protected override HubConfiguration.UpgradeStatus Query(QueryFirmwareUpgrade query)
        {
            return HubConfiguration.PerformHubUpgrade(query.comname, query.filepath);
        }
    }
}
