/*
 * Base for commands answered by a bare acknowledgment, with the default four-byte minimum.
 * Subclasses change what is sent, where it is sent, or whether an answer is awaited.
 */
using System;

namespace Jalvorix.Smartsuit.Networking
{
    /// <summary>A bare command; the suit acknowledges it.</summary>
    internal class SuitSimpleRequest : SuitRequest<CommandAck>
    {
        public SuitSimpleRequest(ISmartsuit actor, Action<CommandAck> onResponse, Action onFail, byte cmd) : base(actor, onResponse, onFail, cmd) { }

        protected override CommandAck Parse(byte[] data)
        {
            return CommandAck.Parse(data);
        }
    }
}
