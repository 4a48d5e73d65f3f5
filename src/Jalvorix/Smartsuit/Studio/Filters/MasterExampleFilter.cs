using System;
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
	[FilterClass("Master Example", false, 999, true, FilterGroup.NONE, FilterSuitBodyModelMode.NONE, FilterSuitDataMode.NONE)]
	public class MasterExampleFilter : Filter
	{
		// Sample variables -> Params. Notice 2 things: they have to be public in order to be visible and need the [FilterParam] attribute.
		// Using those -no primitive types allowed- tweakable variables they can appear as Params in a filter.

		[FilterParam(Title = "Left index")]		//Index of the filter to interpolate (left hand filter)
		public int LeftIndex;
		[FilterParam(Title = "Right index")]    //Index of the filter to interpolate (right hand filter)
		public int RightIndex;
		/// <summary>
		/// This value is not read anywhere in this filter's frame code.
		/// </summary>
		[FilterParam(Title = "Multiplier")]		//Multiplier that affects the interpolation
		public float multiplier;

		//Script variables
		Vector3 leftPosition;
		/// <summary>
		/// These hold the foot positions from the previous frame, so each frame can measure how far
		/// the feet moved.
		/// </summary>
		Vector3 rightPosition;
		/// <summary>
		/// This holds the hip shift applied last frame. It is added again on frames where neither
		/// contact filter is active, so the hips keep drifting at that speed.
		/// </summary>
		Vector3 hipsOffset;

		//Almost every filter will need this constructor to reset all the variables.
		public MasterExampleFilter () : base()
		{
			leftPosition = Vector3.zero;
			rightPosition = Vector3.zero;
			hipsOffset = Vector3.zero;
		}

		//In here we describe the algorithm to interpolate between 2 masters. AfterFrame method is the best place to do that. Feel free to use other methods if you 
		//know where they are called from and how. Code does what the name says, after each frame has been calculated, the 'Frame' variable -struct that contains the pose-
		//is modified here
		protected override void AfterFrame(float normalizedTime, int currentFrame, Frame frame)
		{
			normalizedTime = NormalizedTime; // the frame's time comes in seconds; the curves are keyed over 0..1
			//Avoid doing anything is there is no character assigned as target.
			if (!FilteredActor)
				return;

			//Assign the initial position values in case we are at a new frame.
			if (normalizedTime == 0)
			{
				// Only at the start of playback (normalized time 0) are the references reset to
				// where the feet are now, so the first frame has no movement.
				leftPosition = FilteredActor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.LeftFoot).position;
				rightPosition = FilteredActor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightFoot).position;
				hipsOffset = Vector3.zero;
			}

			//Store the hips position
			Vector3 previousHipsPosition = FilteredActor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Hips).transform.position;

			// [LeftIndex] is a reference to a filter that instance inside the filter rack. We ask for its weight only to know if this filter is affecting to the motion or not, 
			//not being aware of the actual weight value. Values over 0.5 will consider the filter active.
			float leftWeight = Weight(normalizedTime);
			// Only on or off matters here: the other filter counts as active when its weight is
			// over 0.5, so a weight of exactly 0.5 leaves it inactive.
			bool leftFilterActive = FilterAt(LeftIndex).Weight(normalizedTime) > 0.5f;

			//Do the same for right filter.
			bool rightFilterActive = FilterAt(RightIndex).Weight(normalizedTime) > 0.5f;

			//Compute the distance motion of the reference bones: hand or foot bones.
			Vector3 leftMovement = FilteredActor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.LeftFoot).position - leftPosition;
			Vector3 rightMovement = FilteredActor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightFoot).position - rightPosition;

			/*
			 * From here on, we just apply an interpolation algorithm to make the master slide around the world into the direction we move our left or right foot.
			 */
			if (leftFilterActive)
			{
				// The hips are pulled back by how far the left foot moved since last frame. At
				// weight 1 a foot that slid 0.1 m forward moves the hips 0.1 m back, so the
				// planted foot stays put.
				FilteredActor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Hips).transform.position = Vector3.Lerp(FilteredActor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Hips).transform.position, FilteredActor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Hips).position - leftMovement, leftWeight);
			}
			else if (rightFilterActive)
			{
				// This branch blends with this filter's own weight, the same value the left branch
				// uses. The left check runs first, so when both are active only the left foot
				// counts.
				FilteredActor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Hips).transform.position = Vector3.Lerp(FilteredActor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Hips).transform.position, FilteredActor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Hips).position - rightMovement, leftWeight);
			}
			else
				FilteredActor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Hips).transform.position += hipsOffset;


			// Last thing to do is assign the new coordinates to the reference variables. This will complete one filtered frame.
			leftPosition = FilteredActor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.LeftFoot).position;
			// The foot positions are read after the hips were moved, so next frame's movement
			// includes this frame's correction.
			rightPosition = FilteredActor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightFoot).position;

			//Store this frame hips position to add it to the next frame movement.
			hipsOffset = FilteredActor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Hips).transform.position - previousHipsPosition;

		}
	}
}
