/*
 * Writes a network configuration to the hub as a USB job. Query passes the QueryWriteNetwork,
 * whose fields can reference panel-edited variables, to HubConfiguration.SetConfiguration.
 */
namespace Jalvorix.Smartsuit.Usb
{
    /// <summary>
    /// Hands back the configuration it wrote.
    /// </summary>
    public class USBFunctionWriteConfig : USBFunction<QueryWriteNetwork, QueryWriteNetwork>
    {
        public USBFunctionWriteConfig(QueryWriteNetwork query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded)
            : base(query, onDoneThreaded, onFailThreaded) { }

        protected override QueryWriteNetwork Query(QueryWriteNetwork query)
        {
            HubConfiguration.SetConfiguration(query);
            return query;
        }
    }
}
