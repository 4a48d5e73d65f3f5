/*
 * Lets frames enter the suit receiver without a network source. The byte overload stamps a
 * local-host endpoint at the first port of the range, and the frame overload attaches the state
 * before calling the base handler. Awake publishes the instance in IS.
 */
using System.Net;

namespace Jalvorix.Smartsuit.Networking.Studio
{
    public class SmartsuitStudioReceiver : SmartsuitReceiver
    {
        public static SmartsuitStudioReceiver IS;

        protected new void Awake()
        {
            base.Awake();
            IS = this;
        }


        internal Frame HandleData(byte[] data, SuitDataState state)
        {
            var endpoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), portRangeStart);
            return HandleData(data, endpoint, state);
        }

        internal void HandleData(Frame hub, IPEndPoint endPoint, SuitDataState state = null)
        {
            hub.state = state;
            base.HandleData(hub, endPoint, state);
        }
    }
}
