/*
 * Holds the filter's state: a hip cache, three CogMotion trackers, two stored frames, hip and cog
 * positions, and left and right lock points.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public partial class AutoWalkFilter
    {
        Vector3[] hipCache;
        CogMotion leftfootmotion, rightfootmotion, unlockedmotion;
        Frame oldframe, olderframe;
        Vector3 hipPosition, cogPosition;
        Vector3 leftlock, rightlock;

        private partial struct CogMotion
        {
            /// <summary>
            /// Each CogMotion keeps its own lock state, cooldown and step counters, and several
            /// separately smoothed velocity and position tracks.
            /// </summary>
            public string name, msg;
            public LineBuffer line;
            public bool locked, previouslockstate;
            public float weight, fade, limpspeed, noise, dotToMotion;
            public int cooldown, direction_cooldown, steps;
            public Vector3 nextPoint, prevPoint, velocity, sharpVelocity, softVelocity, acceleration;
            public Vector3 smooth, sharpSmooth, softSmooth, limpPos, limpsmooth;
        }
    }
}
