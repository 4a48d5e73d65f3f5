/*
 * Pulls the hips toward a spring-mass simulation that chases the animated hip position, blended by
 * the filter's first weight curve. Each frame, AfterFrame copies the inspector values into the
 * spring. At time zero it snaps the spring onto the hips; otherwise it steps the spring by the
 * time elapsed since the previous frame. It then moves the hips between the animated and sprung
 * positions. Debug lines trace both paths for four seconds.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	[FilterClass("Spring Mass", false, 999, true, FilterGroup.NONE)]
	public class SpringFilter : Filter
	{

		[FilterParam(Title = "Stiffness")]
		public float _spring = 1.0f; //Spring force on x

		[FilterParam(Title = "Damping")]
		public float _damping = .5f; //Damping and Mass on x

		[FilterParam(Title = "Mass")]
		public float _mass = 1f; //Mass on x

		Transform hips;

		SmoothingSpring spring = new SmoothingSpring();

		float previousTime;
		float deltaTime;
		Vector3 previouship, previousspring;

		public SpringFilter()
		{

		}

		/// <summary>
		/// Rebuilds the spring when it is missing or its position has become NaN. Because the
		/// parameters are copied on every call, inspector edits take effect on the next frame.
		/// </summary>
		void CheckSpring()
		{
			if (spring == null)
			{
				spring = new SmoothingSpring();
			}
			else if (float.IsNaN(spring.getPosition().x))
			{
				spring = new SmoothingSpring();
				Debug.LogWarning("SpringFiler was Reset");
			}
			
			spring.bGravity = 0f;
			spring.bDamping = _damping; //Damper defaults to .5f
			spring.bStiffness = _spring; //Spring defaults to 1f
			spring.bMass = _mass; //Mass defaults to 1f	
		}


		protected override void BeforeFrame(float normalizedTime, int currentFrame)
		{
			
		}

		protected override void AfterFrame(float normalizedTime, int currentFrame, Frame frame)
		{
			normalizedTime = NormalizedTime; // the frame's time comes in seconds; the curves are keyed over 0..1
            // Converts the 0..1 time back to seconds so that deltaTime is measured in seconds.
            float time = normalizedTime * Duration;
            if (!hips)
			{
				hips = FilteredActor.Actor.Bone(HumanBodyBones.Hips);
			}

			CheckSpring();

			Vector3 original = hips.position;
			Vector3 cog = FilteredActor.Actor.CenterOfGravity();
			Vector3 offset = cog - original;

			float weight = Weight(normalizedTime, 0);
			Vector3 target = original;

			// At time zero the spring is placed on the hips with no motion and the clock is reset.
			// The 0.01 s step is a placeholder until a later frame supplies a real delta.
			if (normalizedTime == 0)
			{
				spring.Teleport(target, false);
				previousTime = 0f;
				deltaTime = 0.01f;
			}
			else
			{
				// When playback jumps backwards, the previous delta is reused instead of a
				// negative step.
				if (time < previousTime)
				{
					Debug.LogError("backframe");
				}
                else
                {
					deltaTime = time - previousTime;                    
                }
				previousTime = time;

			}
			Vector3 lowPointInGroundSpace = spring.MoveTowards(deltaTime, target);
			// Weight 0 keeps the animated hips and weight 1 uses the spring position; 0.5 lands
			// halfway between them.
			hips.transform.position = Vector3.Lerp(target, lowPointInGroundSpace, weight);
            
            Debug.DrawLine(previouship, original, Color.blue, 4f);
            Debug.DrawLine(previousspring, spring.getPosition(), Color.cyan, 4f);
            previouship = original;
            previousspring = spring.getPosition();
        }
	}
}
