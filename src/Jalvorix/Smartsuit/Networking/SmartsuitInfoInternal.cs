/*
 * Adds setters for the suit name and a frame counter to SmartsuitInfo.
 */
using Jalvorix.Smartsuit.Networking;

namespace Jalvorix.Smartsuit.Networking
{
    using UnityEngine;

    internal class SmartsuitInfoInternal : SmartsuitInfo
    {
        public SmartsuitInfoInternal() { }

        public void AddFrame()
        {
            framesCount++;
        }

        public void ResetFps()
        {
            // Fps becomes the number of AddFrame calls since the previous ResetFps, and the count
            // restarts at zero.
            _fps = framesCount;
            framesCount = 0;
        }

        public void SetSuitName(string name)
        {
            _suitname = name;
        }
    }
}
