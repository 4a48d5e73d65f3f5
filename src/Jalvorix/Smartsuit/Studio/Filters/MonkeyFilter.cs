/*
 * Bakes hip positions for a recording and replays them. Bake rewinds the playback and plays it
 * once at ten times speed without looping. While Preprocessing is set, AfterFrame drives a Monkey
 * built on the actor's transform and stores the hips position for each frame in hipCache. When the
 * loop finishes, the handler marks the cache as baked, so later frames move the hips to the cached
 * positions instead of running the Monkey.
 */
using UnityEngine;


namespace Jalvorix.Smartsuit.Studio.Filters {
	[System.Serializable]
	[FilterClass("Monkey", false, 2, false, FilterGroup.NONE, FilterSuitBodyModelMode.NONE, FilterSuitDataMode.NONE)]
	public class MonkeyFilter : Filter {
		Monkey monkey;
		Transform hips;
		bool baked;
		Vector3[] hipCache;
		int lastframegot;

		public MonkeyFilter():base () {}

		[FilterFunc(Title = "Swap Contact")]
		public void MakeKeySwap() {
			// Rounds curve 0 at the playhead to 0 or 1, then keys a step to the other value:
			// reading 1 at time 0.4 gives a key of 1 at 0.39 and a key of 0 at 0.4.
			float time = RawPlayback.S_CurrentTimeProgress;
			float lastvalue = Mathf.Round(curves[0].Evaluate(time));
			this.Weight(time - 0.01f, lastvalue);
			this.Weight(time, 1.0f - lastvalue);
			NotifyChange();
		}

		protected override void Start() {
			Dirty = true;
			if(!hips) {
				hips = FilteredActor.Actor.Bone(HumanBodyBones.Hips);
				Debug.Log("hip set"+hips.name);
			}
		}

		public override void RunPreprocess() {
			Bake();
		}

		[FilterFunc(Title = "Bake")]
		public void Bake() {
			Preprocessing = true;
			baked = false;
			// Sized to the recording's frame count so AfterFrame can index it by currentFrame.
			hipCache = new Vector3[RawPlayback.currentRecording.FramesCount];
			RawPlayback.GoToS(0);
			RawPlayback.PlaybackSpeedS = 10.0f;
			RawPlayback.LoopS = false;
			RawPlayback.PlayS();
			RawPlayback.OnFinishLoop += new RawPlayback.PlaybackEvent(RawPlayback_OnFinishLoop);
		}

		void RawPlayback_OnFinishLoop()
		{
			Preprocessing = false;
			baked = true;
			RawPlayback.PlaybackSpeedS = 1.0f;
			// Unsubscribing here stops the handler from running again at the end of a later loop.
			RawPlayback.OnFinishLoop -= new RawPlayback.PlaybackEvent(RawPlayback_OnFinishLoop);
		}

		[FilterFunc(Title = "Debug")]
		public void debugMessages() {
			Debug.Log("Monkey cache lenth = " + hipCache.Length + ", " + TotalFrames + " got frame "+ lastframegot);	 
		}
			
		protected override void BeforeFrame(float normalizedTime, int currentFrame) {
			
		}

		public override Color GetCurveColor(int i) {
			if (i == 0)
				return Colors.Filter.MonkeyColor;
			else
				return Color.white;
		}

		// While mimicking this filter
		protected override void AfterFrame(float normalizedTime, int currentFrame, Frame frame) {
			normalizedTime = NormalizedTime; // the frame's time comes in seconds; the curves are keyed over 0..1

			float hipweight = Weight(normalizedTime);

			if(Preprocessing || !baked) {

				Vector3 realhips = hips.position;

				if (monkey == null || monkey.root == null)	{
					Debug.Log("try to set monkey");
					monkey = new Monkey(FilteredActor.transform);
					monkey.ZeroPosition();
					Debug.Log("monkey " + monkey.root.name);
				}

				if( currentFrame == 0 ) {
					Debug.Log("Frame Zero");
					monkey.MonkeyThisPosition();
				}

				monkey.Update();
				monkey.DrawDebugMonkey();

				if(Preprocessing) {
					hipCache[currentFrame] = hips.transform.position;
					lastframegot = currentFrame;
				}

			} else {
				// Reached only once baked and not preprocessing; the cached position replaces the
				// live hips for this frame.
				hips.position = hipCache[currentFrame];
			}
		}
	}
}
