/*
 * Stores an Aruco marker's four corner points in order, replacing any earlier array.
 */
using UnityEngine;

public partial class read_Arucoboard : MonoBehaviour
{
	[System.Serializable]
	public partial struct ArucoMarker
	{
		public void set (Vector3 corner1, Vector3 corner2, Vector3 corner3 ,Vector3 corner4)
		{
			corners = new Vector3[]{ corner1, corner2, corner3, corner4 };
		}
	}
}
