namespace Jalvorix.Smartsuit.Usb
{
    /// <summary>
    /// The port the hub is on; every query but the port listing names it.
    /// </summary>
    public class QueryBase
    {
        public string comname;
    }
}
