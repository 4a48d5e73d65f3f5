/*
 * Captures a humanoid's bone transforms and their world rotations at init time, so later lookups
 * can compare live rotations against that stored pose.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
	public partial class AnimatorCopyPose : MonoBehaviour {
		[System.Serializable]
		public partial struct aniset
		{
			public Transform[] bones;
			public Quaternion[] tpose;
			public Vector3 position;

			public void init(Animator animator)
			{
				// Order matters: storeposes reads the bones array that getBones fills.
				getBones(animator);
				storeposes();
			}
			public void getBones (Animator animator)
			{
				if(animator.isHuman)
				{
					// One slot per HumanBodyBones index from 0 to 54; bones the avatar lacks stay
					// null. For a non-humanoid animator the array is left as it was.
					bones = new Transform[55];
					for(int i=0; i<bones.Length; i++)
						bones[i] = animator.GetBoneTransform( (HumanBodyBones)i );
				}
			}
			
			public void storeposes()
			{
				tpose = new Quaternion[bones.Length];
				for(int i=0; i<bones.Length; i++)
				{
					if(bones[i]!=null)
						tpose[i] = bones[i].rotation;
				}
				// Index 0 is Hips, so position holds the hip world position at capture time.
				position = bones[0].position;
				
				
			}

			public bool tryGet(int boneindex, out Quaternion rotation)
			{
				// Returns the stored rotation, not the live one, and returns false with identity
				// when the bone is missing or the index is past the end.
				if(bones!=null && boneindex < bones.Length && bones[boneindex] != null)
				{
					rotation = tpose[boneindex];
					return true;
				}
				rotation = Quaternion.identity;
				return false;
			}
			public Transform getBone (int boneindex)
			{
				return bones[boneindex];
			}
			
			public Quaternion getRotation(int boneindex)
			{
				return bones[boneindex].rotation;
			}
			public Quaternion getLocalRotation(int boneindex)
			{
				return bones[boneindex].localRotation;
			}

			public Vector3 HipPosition
			{
				get => position;
			}
			 
		}
	}

}
