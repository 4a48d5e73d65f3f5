/*
 * Reads the suit's body dimensions. A reply counts only at 100 bytes or more, and Parse hands the
 * whole reply, header included, to Body's constructor.
 */
using System;
using Jalvorix.Smartsuit.Commands;

namespace Jalvorix.Smartsuit.Networking
{
    internal class SuitBodyRequest : SuitRequest<Body>
    {
        public SuitBodyRequest(ISmartsuit actor, Action<Body> onResponse, Action onFail) : base(actor, onResponse, onFail, (byte)SmartsuitCommandMSG.GET_BODY_DIMENSIONS) { }

        protected override int ResponseLength { get { return 100; } }

        protected override Body Parse(byte[] data)
        {
            return new Body(data);
        }
    }
}
