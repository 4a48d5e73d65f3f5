/*
 * Sets the inherited pose blend each frame from the Weight slider.
 */
using UnityEngine;

public class PoseAnimate : PoseBase
{
	[Range(0,1)]
	public float Weight = 0;

	private void Update() {
		blend = Weight;
	}	
}
