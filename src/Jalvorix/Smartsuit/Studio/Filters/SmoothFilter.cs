using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters {
	[FilterClass("Smooth", false, 3, false, FilterGroup.NONE, FilterSuitBodyModelMode.NONE, FilterSuitDataMode.NONE)]
	public class SmoothFilter : Filter {
		Transform target;
		Transform hips;

		[FilterParam(Title = "Smooth Frames")]
		public int smoothFrames = 10;
		[FilterParam(Title = "Threshold")]
		public float threshold = 0.1f;

		bool processed;
		Vector3[] hipCache;
		Vector3 prevhip, prevsmooth;

		public SmoothFilter() : base() {}

	    protected override void Start() {
		    base.Start();
		    Debug.Log("Smooth start");
			processed = false;
			prepcache();
			Dirty = true;
		}

		public override bool IsPreprocessable {
			get { 
				return true;
			}
		}


		/// <summary>
		/// Originally this gets called at ready moment, but in Smooth filter we want to guarantee the array is the right length
		/// </summary>
		void prepcache() {
			// The cache is sized to TotalFrames on every Start and every preprocessing run, so its
			// length matches the current recording.
			hipCache = new Vector3[TotalFrames];
			Debug.Log(hipCache.Length);
		}

		public override void StartPreprocessing() {
			base.StartPreprocessing();
			prepcache();
			Debug.Log("Smooth start process");
		}

		public override void EndProprocessing() {
			base.EndProprocessing();
			processed = true;
			Debug.Log("Length: " + hipCache.Length);
		}

		protected override void BeforeFrame(float normalizedTime, int currentFrame) {
		}

		private int framestep(int number, int shift) {
			// Results are clamped to the cache range. An empty cache gives a range of 0 to -1.
			return Mathf.Clamp( number + shift, 0, hipCache.Length - 1);
		}


		/// <summary>
		/// Averages feather*2 cached positions, from index-feather up to index+feather-1. Indices
		/// at the ends are clamped, so the first and last frames repeat near the edges.
		/// </summary>
		private Vector3 sample(int index, int feather) {
			Vector3 v = Vector3.zero;

			if (feather <= 0)
				return hipCache.Length > 0 ? hipCache[Mathf.Clamp(index, 0, hipCache.Length - 1)] : v;

			for(int i = 0; i < feather*2; i ++) {
				v += hipCache[Mathf.Clamp(index-feather + i, 0, hipCache.Length - 1)];
			}

			return v/feather/2;
		}

		protected override void AfterFrame(float normalizedTime, int currentFrame, Frame frame) {
			normalizedTime = NormalizedTime; // the frame's time comes in seconds; the curves are keyed over 0..1

			bool indexok = (currentFrame >= 0 && currentFrame < hipCache.Length);

			if (!hips) {
				hips = FilteredActor.Actor.Bone(HumanBodyBones.Hips);
			}

			// If the preprocess is running, store the hip position of this frame.
			if (Preprocessing) {
				
				// This assumes the frame index is in range. A bad index throws here before the
				// range warning below.
				hipCache[currentFrame] = hips.transform.position;
				Debug.Log(currentFrame+hipCache[currentFrame].ToString());

			}

			else if(processed) {
				// Get weight of the current frame
				float hipweight = Weight(normalizedTime);
				// Get smoothed position of the hip.
				Vector3 hip = sample(currentFrame, (int)(this.smoothFrames *  hipweight));

				Debug.DrawLine(prevhip, hips.transform.position, Color.blue, 3.0f);
				Debug.DrawLine(prevsmooth, hip, Color.cyan, 3.0f);

				prevhip = hips.transform.position;
				prevsmooth = hip;

				hips.transform.position = hip;
			}

			if (!indexok)
				Debug.LogWarning("Frame "+ currentFrame+" is out of range");
		}
	}
}
