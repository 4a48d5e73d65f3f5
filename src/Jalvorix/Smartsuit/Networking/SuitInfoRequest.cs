/*
 * Reads sensor info without overriding ResponseLength. Any reply of four or more bytes is
 * accepted, as long as its command byte and address match.
 */
using System;
using Jalvorix.Smartsuit.Commands;

namespace Jalvorix.Smartsuit.Networking
{
    internal class SuitInfoRequest : SuitRequest<SmartsuitSensorsInfo>
    {
        public SuitInfoRequest(ISmartsuit actor, Action<SmartsuitSensorsInfo> onResponse, Action onFail) : base(actor, onResponse, onFail, (byte)SmartsuitCommandMSG.READ_FW_INFO) { }

        protected override SmartsuitSensorsInfo Parse(byte[] data)
        {
            return new SmartsuitSensorsInfo(data);
        }
    }
}
