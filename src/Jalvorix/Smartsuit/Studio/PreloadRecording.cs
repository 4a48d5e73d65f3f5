/*
 * Reloads the recording that activeRecording points to, stopping and unloading any current
 * playback first, and starts playing it only if loading succeeds.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	public class  PreloadRecording: MonoBehaviour{
        public RecInfoReference activeRecording;

        public void LoadLastRecordedFile()
        {
            RawPlayback.StopS();
            if (RawPlayback.currentRecording != null) { RawPlayback.UnloadPlayback(); }

            if (RawPlayback.LoadPlayback(RecInfo.Load(activeRecording.Value.fullpath), true))
            {
                RawPlayback.PlayS();
            }
        }
    }
} //namespace end
