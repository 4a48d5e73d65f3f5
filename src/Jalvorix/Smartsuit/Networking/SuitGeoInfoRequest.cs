/*
 * Reads the suit's geo info. Replies shorter than 24 bytes fail Validate, and longer ones are
 * passed whole, header included, to SmartsuitGeoInfo.Parse.
 */
using System;
using Jalvorix.Smartsuit.Commands;

namespace Jalvorix.Smartsuit.Networking
{
    internal class SuitGeoInfoRequest : SuitRequest<SmartsuitGeoInfo>
    {
        public SuitGeoInfoRequest(ISmartsuit actor, Action<SmartsuitGeoInfo> onResponse, Action onFail) : base(actor, onResponse, onFail, (byte)SmartsuitCommandMSG.GET_GEO_INFO) { }

        protected override int ResponseLength { get { return 24; } }

        protected override SmartsuitGeoInfo Parse(byte[] data)
        {
            return SmartsuitGeoInfo.Parse(data);
        }
    }
}
