namespace Jalvorix.Smartsuit.Usb
{
    /// <summary>
    /// The result is the library's code, 0 when the hub took the serial.
    /// </summary>
    public class USBFunctionWriteSerial : USBFunction<int, QueryWriteSerial>
    {
        public USBFunctionWriteSerial(QueryWriteSerial query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded)
            : base(query, onDoneThreaded, onFailThreaded) { }

        protected override int Query(QueryWriteSerial query)
        {
            return HubConfiguration.WriteSerialNumber(query.comname, query.key, query.serial);
        }
    }
}
