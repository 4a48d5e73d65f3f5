/*
 * Wraps a network scan as a USB job. Query passes the port and band from QueryScan to
 * HubConfiguration.ScanNetworks and returns its WiFi_scan_t unchanged.
 */
namespace Jalvorix.Smartsuit.Usb
{
    public class USBFunctionScan : USBFunction<HubConfiguration.WiFi_scan_t, QueryScan>
    {
        public USBFunctionScan(QueryScan query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded)
            : base(query, onDoneThreaded, onFailThreaded) { }

        protected override HubConfiguration.WiFi_scan_t Query(QueryScan query)
        {
            return HubConfiguration.ScanNetworks(query.comname, query.wifiBand);
        }
    }
}
