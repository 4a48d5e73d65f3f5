/*
 * Plays short sound cues through one AudioSource, with a clip assigned per event and the single
 * instance exposed statically so other code can trigger hub sounds without a reference. Volume is
 * read from a solution setting in Awake and follows later changes to it.
 */
using UnityEngine;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio {
	[RequireComponent(typeof(AudioSource))]
    public class AudioManager : StudioBehavior {

        /// <summary>
        /// Set in Awake; the static hub methods dereference it, so an instance must have woken
        /// first.
        /// </summary>
        public static AudioManager I;
        private AudioSource source;
        public bool Muted;

		public AudioClip hubConnected;
		public AudioClip hubDisconnected;
		public AudioClip recordingStarted;
		public AudioClip recordingStopped;

		private void Awake() {
			I = this;
			source = GetComponent<AudioSource>();
			source.volume = GetSetting<int>(SolutionSettingsManager.Setting.studio_bool_audio);
		}

		protected override void OnSettingChange( SolutionSettingsManager.Setting setting, object value ) {
			if(setting == SolutionSettingsManager.Setting.studio_bool_audio) {
				source.volume = (int)value;
			}
		}

		public void PlayClip(AudioClip clip) {
			// When Muted the clip is skipped; PlayOneShot lets cues overlap.
			if(!Muted)
				source.PlayOneShot(clip);
		}

		public static void PlayHubConnected() {
			I.PlayClip(I.hubConnected);
		}

		public static void PlayHubDisconnected() {
			I.PlayClip(I.hubDisconnected);
		}

		public void PlayRecordingStarted() {
			PlayClip(recordingStarted);
		}

		public void PlayRecordingStopped() {
			PlayClip(recordingStopped);
		}
	}
}
