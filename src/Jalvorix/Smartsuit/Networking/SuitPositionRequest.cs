/*
 * Reads the suit's body location. Replies need at least 32 bytes and are parsed whole by
 * SmartsuitTransform.Parse, and SuitRequest records the round-trip time in DeltaTime.
 */
using System;
using Jalvorix.Smartsuit.Commands;

namespace Jalvorix.Smartsuit.Networking
{
    internal class SuitPositionRequest : SuitRequest<SmartsuitTransform>
    {
        public SuitPositionRequest(ISmartsuit actor, Action<SmartsuitTransform> onResponse, Action onFail) : base(actor, onResponse, onFail, (byte)SmartsuitCommandMSG.READ_BODY_LOCATION) { }

        protected override int ResponseLength { get { return 32; } }

        protected override SmartsuitTransform Parse(byte[] data)
        {
            return SmartsuitTransform.Parse(data);
        }
    }
}
