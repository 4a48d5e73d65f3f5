/*
 * Constructor for a bone stick, given its length, position, direction and a roll up-vector.
 */
using UnityEngine;

public partial class Mocap_ActorSticks : MonoBehaviour {

	public partial struct BoneStick {
		public BoneStick(float length, Vector3 position, Vector3 direction, Vector3 upvector)
		{
			Length = length;
			Position = position;
			Direction = direction;
			RollDirection = upvector;
		}

	}

}
