/*
 * Exposes a suit name and frame rate read-only; the internal fields let same-assembly subclasses
 * write them.
 */
using Jalvorix.Smartsuit.Networking;

namespace Jalvorix.Smartsuit.Networking
{
    public class SmartsuitInfo
    {
        internal string _suitname;

        internal int _fps;
        internal int framesCount;

        public SmartsuitInfo() { }

        public string Suitname => _suitname;

        public int Fps => _fps;
    }
}
