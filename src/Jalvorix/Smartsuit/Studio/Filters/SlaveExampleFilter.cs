using UnityEngine;

/*
 * Jalvorix filters are used for one main goal: interpolation / modification of the Master's pose.
 * In this example we will do exactly that: we will interpolate the master's pose between 2 args. (filters selected).
 * For instance let's pretend the user selected 2 Key filters from its character actor. 
 * Note what a filter does:
 *		- A filtered method must receive as the first 2 parameters a float and an int. They are the normalized time (between 0 and 1 and the frame). THOSE ARE THE INPUT PARAMS for Filters.
 *		- After alteration phase (when it comes to process all filters), the output we get are the filtered positions in the pose 'Frame' variable. Recall that a Pose means: the 39 bones plus its BVH and status information.
 *
 * STEPS:
 *		1) Create one C# script that goes in the right folder (Scripts/Studio/Filters) and derives from Filter abstract class.
 *		2) Set up filter class attribute to match the GUI representation when the filter is added to the Rack
 *		3) Set up the constructor and the script's variables
 *		4) Override the AfterFrame method to execute before pose is broadcasted or offer an interface control / modify the params.
 *		5) Done!
 *		
 *	Check the code and annotations to see how this process is achieved
 *
 * NOTES: Filter classes allow 2 different modes: linear and spline. They are very similar.
 * As we can append an infinite number of keys in the curve we can make puntual changes in the motion curve.
 *
 * Do not forget to clip filter -if any- applies to the left or right hand.
 */


namespace Jalvorix.Smartsuit.Studio.Filters
{
	//Internal name, appears in Filter Rack, is Tweakable, order in GUI list, meant only for activation, FilterGroup for the slave/master dropdown, 
	[FilterClass("Slave example", false, 999, true, FilterGroup.NONE, FilterSuitBodyModelMode.NONE, FilterSuitDataMode.NONE)]
	public class SlaveExampleFilter : Filter
	{
		//Script variables.
		private bool leftFootBaking;
		/// <summary>
		/// Only one bake is expected at a time. AfterFrame checks the left flag first, so if both
		/// are set, left wins.
		/// </summary>
		private bool rightFootBaking;
		/// <summary>
		/// This holds the last contact value keyed. A new key pair is written only when it changes,
		/// so a steady contact adds no keys.
		/// </summary>
		private float previousWeight;
		private float previousTime;

		public SlaveExampleFilter() : base()
		{
		}

		/*
		 * Preprocess steps for a filter:
		 *		1) Create a method in your script file that fits the params we want to use in the Jalvorix filters GUI. FilterFunc attribute indicates that this method
		 * has to appear in the Filter Rack GUI as a Filter Control (a control button), while the 'Title' member instances the text to appear in the GUI.
		 *		2) Inside this function, the variable Preprocessing must be set to True. In addition, we could perform any task we'd need to initialize the preprocess, like stop the playback,
		 * restart playhead position and so on. The puporse of RawPlayback class is to handle the playback. It does not affect particularly to the Filter Rack mechanics.
		 *		3) Code inside the event 'OnFinishLoop' will be executed after the playback loop is finished. Here we set the global preprocess state to false and other things, 
		 * for instance play / loop again in the current frame.
		 */

		[FilterFunc(Title = "Bake Left Bone")]
		public void BakeLeftFoot()
		{
			if (!FilteredActor)
				return;
			leftFootBaking = true;
			previousTime = 0;
			previousWeight = 0;

			// The old keys are cleared before baking, so the new contact track is not mixed with
			// them.
			ClearKeys(0, 0);
			NotifyChange();

			Preprocessing = true;
			// The bake stops playback and then plays from there at ten times speed with no loop.
			// It relies on the stop returning to the start, so the pass covers the whole
			// recording.
			RawPlayback.StopS();
			RawPlayback.PlaybackSpeedS = 10.0f;
			RawPlayback.LoopS = false;
			RawPlayback.PlayS();
			RawPlayback.OnFinishLoop += new RawPlayback.PlaybackEvent(RawPlayback_OnFinishLoop);
		}

		private void RawPlayback_OnFinishLoop()
		{
			// Both flags are cleared, so whichever foot was baking stops keying once the pass
			// ends.
			leftFootBaking = false;
			rightFootBaking = false;
			RawPlayback.PlaybackSpeedS = 1.0f;
			RawPlayback.OnFinishLoop -= new RawPlayback.PlaybackEvent(RawPlayback_OnFinishLoop);
			Preprocessing = false;
			RawPlayback.LoopS = true;
			// After the bake, normal looped playback resumes at normal speed.
			RawPlayback.PlayS();
		}

		[FilterFunc(Title = "Bake right Bone")]
		public void BakeRightFoot()
		{
			if (!FilteredActor)
				return;
			rightFootBaking = true;
			previousTime = 0;
			previousWeight = 0;

			ClearKeys(0, 0);
			NotifyChange();

			Preprocessing = true;
			RawPlayback.StopS();
			RawPlayback.PlaybackSpeedS = 10.0f;
			RawPlayback.LoopS = false;
			RawPlayback.PlayS();
			RawPlayback.OnFinishLoop += new RawPlayback.PlaybackEvent(RawPlayback_OnFinishLoop);
		}

		//This method is meant to be run automatically after User clicked Play button. Check Filter Rack behavior to know more about this.
		public override void RunPreprocess()
		{
			// Only the left foot is baked by the automatic preprocess.
			BakeLeftFoot();
		}

		[FilterFunc(Title = "preprocess all")]
		public void BakeAll()
		{
			RunPreprocessAll();
		}

	    protected override void Start()
	    {
	    }

	    //In here we describe the algorithm to interpolate between 2 masters. AfterFrame method is the best place to do that. Feel free to use other methods if you 
		//know where they are called from and how. Code does what the name says, after each frame has been calculated, the 'Frame' variable -struct that contains the pose-
		//is modified here
		protected override void AfterFrame(float normalizedTime, int currentFrame, Frame frame)
		{
			normalizedTime = NormalizedTime; // the frame's time comes in seconds; the curves are keyed over 0..1
			//Avoid Bake the filter it there is no actor
			if (!FilteredActor)
				return;

			//Check what Bake is running to choose the right algorithm to bake. If you prefer to run different algorithms it is easier to create two variables
			//instead of one. This is only a limitation of the example.
			if (leftFootBaking)
			{
				// When preprocess starts, filtered actor checks the filter parameters in order to choose the weight we need to use. The weight value is in the range [0-1].
				float leftFilterWeight = FilteredActor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.LeftFoot).position.y;
				float rightFilterWeight = FilteredActor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightFoot).position.y;

				//When this process is run for the very first time, the weight value is set to the LHD as first value.
				float filterWeight = leftFilterWeight < rightFilterWeight ? 1 : 0;

				/*
				 * At this point we could suppose the FilteredActor -i.e the Master- has a pose in the current frame. In this current frame, the left and right foot
				 * exist and they are placed somewhere. This means we have the complete pose coordinates in this moment. Now it is your turn to use those coordinates and 
				 * the framework presented with filters to bake something.
				 */
				if (previousWeight != filterWeight)
		{
					// Once we have add a specific weight at this timestamp, we can repeat the process as many times we need.
					Weight(normalizedTime - 0.01f, previousWeight);
					// Keys go 0.01 apart in normalized time, so the weight changes almost as a
					// step. On a 1000-frame take, 0.01 is about 10 frames.
					Weight(normalizedTime, filterWeight);

					// Notify changes to ensure the filtering of our coordinates changed.
					NotifyChange();
				}

				//Finally store the timestamp and weight used in this iteration for future use.
				previousWeight = filterWeight;
				previousTime = normalizedTime;
			}
			else if (rightFootBaking)
			{
				// same but other direction
				float leftFilterWeight = FilteredActor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.LeftFoot).position.y;
				float rightFilterWeight = FilteredActor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightFoot).position.y;

				// This is the reverse of the left bake: the weight is 1 when the right foot is the
				// lower one.
				float filterWeight = leftFilterWeight > rightFilterWeight ? 1 : 0;
				if (previousWeight != filterWeight)
		{
					Weight(normalizedTime - 0.01f, previousWeight);
					Weight(normalizedTime, filterWeight);
					NotifyChange();
				}
				previousWeight = filterWeight;
				previousTime = normalizedTime;
			}
		}
	}
}
