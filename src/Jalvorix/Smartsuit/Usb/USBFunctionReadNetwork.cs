/*
 * Reads the network settings and then the hub identity for the same port on one worker thread, and
 * returns both together. An exception in either read fails the whole query.
 */
namespace Jalvorix.Smartsuit.Usb
{
    public class USBFunctionReadNetwork : USBFunction<NetworkConfigurationCombined, QueryBase>
    {
        public USBFunctionReadNetwork(QueryBase query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded)
            : base(query, onDoneThreaded, onFailThreaded) { }

        protected override NetworkConfigurationCombined Query(QueryBase query)
        {
            HubConfiguration.LPRData network = HubConfiguration.GetConfiguration(query.comname);
            HubConfiguration.UUIDData uuids = HubConfiguration.GetSuitUUID(query.comname);
            return new NetworkConfigurationCombined() { network = network, uuids = uuids };
        }
    }
}
