/*
 * Port and firmware file path, shared by the hub and sensor upgrade jobs.
 */
namespace Jalvorix.Smartsuit.Usb
{
    public class QueryFirmwareUpgrade : QueryBase
    {
        public string filepath;
    }
}
