namespace Jalvorix.Smartsuit.Usb
{
    /// <summary>
    /// wifiBand takes the values of HubConfiguration.RsiBand.
    /// </summary>
    public class QueryScan : QueryBase
    {
        public byte wifiBand;

        public QueryScan(string comname, byte wifiBand)
        {
            this.comname = comname;
            this.wifiBand = wifiBand;
        }
    }
}
