/*
 * Carries the port, key and serial that USBFunctionWriteSerial passes to
 * HubConfiguration.WriteSerialNumber.
 */
namespace Jalvorix.Smartsuit.Usb
{
    public class QueryWriteSerial : QueryBase
    {
        public string key;
        public string serial;

        public QueryWriteSerial(string comname, string key, string serial)
        {
            this.comname = comname;
            this.key = key;
            this.serial = serial;
        }
    }
}
