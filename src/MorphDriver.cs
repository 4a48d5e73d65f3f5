/*
 * Blend shape target with a name, a range and a position. The index starts at -1 until it is
 * assigned.
 */
using UnityEngine;
using Jalvorix.Smartsuit;

public partial class MorphDriver : MonoBehaviour
{
	[System.Serializable]
	public partial struct blendshapetarget
	{
		public string name;
		public int index;
		public float range;
		public Vector3 position;

		public blendshapetarget (string n, float r)
		{
			name = n;
			index = -1;
			range = r;
			position = Vector3.zero;
		}
	}
}
