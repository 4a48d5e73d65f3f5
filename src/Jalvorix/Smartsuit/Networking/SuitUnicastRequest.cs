using System;
using System.Net;
using Jalvorix.Smartsuit.Commands;

namespace Jalvorix.Smartsuit.Networking
{
    /// <summary>Asks the suit to stream to this machine only: the header, then this machine's
    /// address in the suit's network.</summary>
    internal class SuitUnicastRequest : SuitSimpleRequest
    {
        public SuitUnicastRequest(ISmartsuit actor, Action<CommandAck> onResponse, Action onFail) : base(actor, onResponse, onFail, (byte)SmartsuitCommandMSG.USE_SPECIFIC_ADDR) { }

        public override byte[] GetBytesToSend()
        {
            var me = NetworkUtilities.myIpInThisNetWork(IPAddress.Parse(GetIp())).GetAddressBytes();
            return new byte[] { cmd, cmd, cmd, cmd, me[0], me[1], me[2], me[3] };
        }
    }
}
