/*
 * Lists the hub ports through GetSuits. The query marks itself fast, so the queue accepts other
 * queries behind it.
 */
using System.Runtime.CompilerServices;

namespace Jalvorix.Smartsuit.Usb
{
    public class USBFunctionListSuits : USBFunction<HubConfiguration.ComData, QueryEmpty>
    {
        public USBFunctionListSuits(QueryEmpty query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded) : base(query, onDoneThreaded, onFailThreaded) { }

        public override bool FastQuery => true;

        protected override HubConfiguration.ComData Query(QueryEmpty query)
        {
            return HubConfiguration.GetSuits();
        }
    }
}
