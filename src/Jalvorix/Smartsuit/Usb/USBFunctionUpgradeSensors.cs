/*
 * Wraps a sensor firmware upgrade as a USB job. It has the same query and result types as
 * USBFunctionUpgradeHub, but Query calls HubConfiguration.PerformSensorUpgrade.
 */
namespace Jalvorix.Smartsuit.Usb
{
    public class USBFunctionUpgradeSensors : USBFunction<HubConfiguration.UpgradeStatus, QueryFirmwareUpgrade>
    {
        public USBFunctionUpgradeSensors(QueryFirmwareUpgrade query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded)
            : base(query, onDoneThreaded, onFailThreaded) { }

        protected override HubConfiguration.UpgradeStatus Query(QueryFirmwareUpgrade query)
        {
            return HubConfiguration.PerformSensorUpgrade(query.comname, query.filepath);
        }
    }
}
