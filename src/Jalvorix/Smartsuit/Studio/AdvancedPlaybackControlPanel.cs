/*
 * Runs stepwise playback controls through RawPlayback's static API and shows or hides itself from
 * the advanced-playback setting. Each navigation method acts only when a recording exists: it
 * pauses and then seeks. Awake publishes the instance in I.
 */
using Jalvorix.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class AdvancedPlaybackControlPanel : StudioBehavior
    {
        public static AdvancedPlaybackControlPanel I;
        public float nextFrameStep = 0.01f;
        public float shiftMultiplier = 10f;
        public float minPlaybackSpeed = 0.01f;

        private void Awake()
        {
            I = this;
        }

        protected new void Start()
        {
            base.Start();
            if (this.GetSetting<bool>(SolutionSettingsManager.Setting.studio_advanced_playback) == false)
            {
                this.gameObject.SetActive(false);
            }
        }

        protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
        {
            if (setting == SolutionSettingsManager.Setting.studio_advanced_playback)
            {
                // The setting may arrive as an int, where 1 means on, or as a bool; any other type
                // leaves the active state unchanged.
                if (value.GetType() == typeof(int))
                {
                    this.gameObject.SetActive((int)value == 1);
                }
                else if (value.GetType() == typeof(bool))
                {
                    this.gameObject.SetActive((bool)value);
                }

            }
        }

        public void NextFrame()
        {
            if (RawPlayback.HasRecording)
            {

                // With the defaults, one step is 0.01, and holding left Shift makes it 0.1.
                float shift = Input.GetKey(KeyCode.LeftShift) ? shiftMultiplier : 1;
                // Pausing first leaves playback stopped on the time sought to.
                RawPlayback.PauseS();
                RawPlayback.GoToS(RawPlayback.S_CurrentTime + nextFrameStep * shift);
            }
        }

        public void PreviousFrame()
        {
            if (RawPlayback.HasRecording)
            {
                float shift = Input.GetKey(KeyCode.LeftShift) ? shiftMultiplier : 1;
                RawPlayback.PauseS();
                RawPlayback.GoToS(RawPlayback.S_CurrentTime - nextFrameStep * shift);
            }
        }

        public void GoToBegin()
        {
            if (RawPlayback.HasRecording)
            {
                RawPlayback.PauseS();
                RawPlayback.GoToS(0);
            }
        }
        public void GoToEnd()
        {
            if (RawPlayback.HasRecording)
            {
                RawPlayback.PauseS();
                RawPlayback.GoToS(RawPlayback.currentRecording.Duration);
            }
        }

        public void SetPlaybackSnap(SliderSnapperWholeKeys.SnapValue snap)
        {
            // This signature matches the snap slider's OnSnap event, so that slider can drive the
            // speed directly.
            SetPlaybackSpeed(snap.value);
        }
        public void SetPlaybackSpeed(float value)
        {
            // Speeds are clamped from below, so a snap of 0 or a negative value becomes
            // minPlaybackSpeed, 0.01 by default.
            RawPlayback.PlaybackSpeedS = Mathf.Max(value, minPlaybackSpeed);
        }
    }
}
