/*
 * Sends stored geo info as a fire-and-forget command. Because ExpectsResponse is false,
 * ProcessSuccess never parses a reply or calls onResponse.
 */
using System;
using Jalvorix.Smartsuit.Commands;

namespace Jalvorix.Smartsuit.Networking
{
    /// <summary>Sets the suit's geo info; the suit does not answer (read it back).</summary>
    internal class SuitGeoInfoSetRequest : SuitSimpleRequest
    {
        private SmartsuitGeoInfo geoInfo;

        public SuitGeoInfoSetRequest(ISmartsuit actor, Action<CommandAck> onResponse, Action onFail, SmartsuitGeoInfo geoInfo) : base(actor, onResponse, onFail, (byte)SmartsuitCommandMSG.GEO_INFO_COMMAND)
        {
            this.geoInfo = geoInfo;
        }

        public override bool ExpectsResponse { get { return false; } }

        public override byte[] GetBytesToSend()
        {
            // Whatever header the stored info carries is replaced with the set command before it
            // is serialized.
            geoInfo.SetHeader(SmartsuitCommandMSG.GEO_INFO_COMMAND);
            return geoInfo.ByteArray();
        }
    }
}
