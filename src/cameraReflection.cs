/*
 * Also runs in edit mode, placing this object at the camera's position mirrored across y = 0, so
 * height 2 becomes −2.
 */
using UnityEngine;

[ExecuteInEditMode]
public class cameraReflection : MonoBehaviour
{
	public Transform camera;

	void Update () 
	{
		if (camera == null) 
		{
			return;
		}

		Vector3 sensorCenter = camera.position;
		sensorCenter.y *= -1;

		transform.position = sensorCenter;
	}
}
