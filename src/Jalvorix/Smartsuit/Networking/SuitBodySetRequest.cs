using System;
using Jalvorix.Smartsuit.Commands;

namespace Jalvorix.Smartsuit.Networking
{
    /// <summary>Sets the suit's body dimensions; the suit does not answer (read them back).</summary>
    internal class SuitBodySetRequest : SuitSimpleRequest
    {
        private Body body;

        public SuitBodySetRequest(ISmartsuit actor, Action<CommandAck> onResponse, Action onFail, Body body) : base(actor, onResponse, onFail, (byte)SmartsuitCommandMSG.SET_BODY_DIMENSIONS)
        {
            this.body = body;
        }

        public override bool ExpectsResponse { get { return false; } }

        public override byte[] GetBytesToSend()
        {
            return body.ToByteArray();
        }
    }
}
