/*
 * Checks the playback state against up to three optional conditions: a recording is loaded, it is
 * playing, it is looping. Each use flag enables its test, and disabled tests pass, so with all
 * flags off Pass is always true.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class CompareStatePlayback : CompareState
    {
        public bool useHasRecording;
        public bool hasRecording;

        public bool useIsPlaying;
        public bool isPlaying;


        public bool useLooping;
        public bool isLooping;

        public override bool Pass()
        {
            bool havingRec = !useHasRecording || hasRecording == (RawPlayback.currentRecording != null);
            bool playing = !useIsPlaying || RawPlayback.PlayingS == isPlaying;
            bool looping = !useLooping || RawPlayback.LoopS == isLooping;

            return (havingRec && playing && looping);
        }
    }
}
