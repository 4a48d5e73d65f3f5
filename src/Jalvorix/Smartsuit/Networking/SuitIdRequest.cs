/*
 * Reads the hub info. Validate requires at least 72 bytes, and Parse passes the whole reply,
 * header included, to SmartsuitHubInfo's constructor.
 */
using System;
using Jalvorix.Smartsuit.Commands;

namespace Jalvorix.Smartsuit.Networking
{
    internal class SuitIdRequest : SuitRequest<SmartsuitHubInfo>
    {
        public SuitIdRequest(ISmartsuit actor, Action<SmartsuitHubInfo> onResponse, Action onFail) : base(actor, onResponse, onFail, (byte)SmartsuitCommandMSG.READ_HUB_INFO) { }

        protected override int ResponseLength { get { return 72; } }

        protected override SmartsuitHubInfo Parse(byte[] data)
        {
            return new SmartsuitHubInfo(data);
        }
    }
}
