using System.Net;
using Jalvorix.Smartsuit.Commands;

namespace Jalvorix.Smartsuit.Networking
{
    /// <summary>Broadcast on a local network (/24, as NetworkUtilities assumes) that calls every
    /// suit to stream to this machine: the header, then this machine's address there. No answer.</summary>
    internal class SuitCryOutRequest : SuitSimpleRequest
    {
        public SuitCryOutRequest(ISmartsuit actor) : base(actor, null, null, (byte)SmartsuitCommandMSG.BROADCAST_ADDR) { }

        public override bool ExpectsResponse { get { return false; } }

        public override string GetIp()
        {
            var ip = IPAddress.Parse(actor.IpAddress()).GetAddressBytes();
            ip[3] = 255;
            return new IPAddress(ip).ToString();
        }

        public override byte[] GetBytesToSend()
        {
            var me = IPAddress.Parse(actor.IpAddress()).GetAddressBytes();
            return new byte[] { cmd, cmd, cmd, cmd, me[0], me[1], me[2], me[3] };
        }
    }
}
